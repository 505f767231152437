/* Stand-in for Windows' user32.dll keyboard state: the host sets which keys are held down. */
static short held[256];

short GetAsyncKeyState(int vKey)
{
    return held[vKey & 255];
}

void SetKeyHeld(int vKey, int down)
{
    held[vKey & 255] = down ? (short)0x8000 : 0;
}
