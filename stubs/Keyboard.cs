// The host's side of the keyboard stand-in (user32.c): holds a key down or lets it go.
using System.Runtime.InteropServices;

namespace Stubs
{
    public static class Keyboard
    {
        [DllImport("user32.dll")]
        public static extern void SetKeyHeld(int vKey, bool down);
    }
}
