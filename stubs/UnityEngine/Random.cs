// Stand-in for UnityEngine.Random: one System.Random, reseeded by InitState so runs repeat.
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random rng = new System.Random();

        public static void InitState(int seed)
        {
            rng = new System.Random(seed);
        }

        // 0..1, both ends included.
        public static float value { get { return rng.Next(0, (1 << 24) + 1) / (float)(1 << 24); } }

        // min..max, both ends included.
        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        // min..max-1 (max excluded); min when the range is empty.
        public static int Range(int min, int max)
        {
            return max > min ? rng.Next(min, max) : min;
        }
    }
}
