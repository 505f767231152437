// Stand-in for the game's IL2CPP Unity engine: a plain scene list of objects that the host fills, no rendering.
using System.Collections.Generic;
using System.Linq;
using Il2CppInterop.Runtime.InteropTypes.Arrays;

namespace UnityEngine
{
    public class Object
    {
        private static readonly List<Object> Scene = new List<Object>();

        public string name;

        public Object()
        {
            Scene.Add(this);
        }

        /// <summary>
        /// Removes the object at once in this stub, whereas Unity delays destruction until after
        /// the current frame's update.
        /// </summary>
        public static void Destroy(Object obj) => Scene.Remove(obj);

        public static Il2CppArrayBase<T> FindObjectsOfType<T>() where T : Object => new Il2CppArrayBase<T>(Scene.OfType<T>());
    }

    public class Camera : Object
    {
        public StereoTargetEyeMask stereoTargetEye;
        public RenderTexture targetTexture;
        public bool enabled = true;
        public float fieldOfView = 60f;
    }

    public class RenderTexture
    {
    }

    public enum StereoTargetEyeMask
    {
        None,
        Both
    }

    public static class Time
    {
        /// <summary>
        /// A writable field here; in Unity, unscaledTime is a read-only property that the engine
        /// advances.
        /// </summary>
        public static float unscaledTime;
    }

    public static class Mathf
    {
        public static float Clamp(float value, float min, float max) => System.Math.Clamp(value, min, max);
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color cyan => new Color(0f, 1f, 1f);
        public static Color green => new Color(0f, 1f, 0f);
        public static Color white => new Color(1f, 1f, 1f);
        public static Color yellow => new Color(1f, 0.92f, 0.016f);
        public static Color magenta => new Color(1f, 0f, 1f);
        public static Color red => new Color(1f, 0f, 0f);
        public static Color gray => new Color(0.5f, 0.5f, 0.5f);
    }
}

// Stand-in for Il2CppInterop's array of engine objects.
namespace Il2CppInterop.Runtime.InteropTypes.Arrays
{
    public class Il2CppArrayBase<T> : List<T>
    {
        public Il2CppArrayBase(IEnumerable<T> items) : base(items)
        {
        }
    }
}
