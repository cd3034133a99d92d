// Stand-in for UnityEngine.Mathf (float maths helpers used by the game).
using System;

namespace UnityEngine
{
    /// <summary>
    /// Computes through System.Math in double, then casts to float.
    /// </summary>
    public static class Mathf
    {
        public static int FloorToInt(float f) { return (int)Math.Floor(f); }
        public static float Max(float a, float b) { return a > b ? a : b; }
        public static float Min(float a, float b) { return a < b ? a : b; }
        public static int Min(int a, int b) { return a < b ? a : b; }
        public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
        public static float Sin(float f) { return (float)Math.Sin(f); }
    }
}
