// Stand-in for UnityEngine.Input and Time: touches, keys and frame time set by the Host.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        internal static Touch[] touchList = new Touch[0];
        internal static HashSet<KeyCode> keys = new HashSet<KeyCode>();

        public static Touch[] touches
        {
            get { return (Touch[])touchList.Clone(); }
        }

        public static int touchCount
        {
            get { return touchList.Length; }
        }

        public static Vector3 mousePosition { get; internal set; }

        public static Touch GetTouch(int index)
        {
            return touchList[index];
        }

        // True during the frame after Host.Key(key).
        public static bool GetKeyDown(KeyCode key)
        {
            return keys.Contains(key);
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }
}
