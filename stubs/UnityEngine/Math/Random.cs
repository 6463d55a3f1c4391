// Plain stand-in for the Unity engine (UnityEngine): Random, the seedable random numbers. Not Unity's code; written from how src/ calls it.
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random _generator = new System.Random();

        /// <summary>
        /// The same seed gives a different sequence than Unity's generator does.
        /// </summary>
        public static void InitState(int seed) { _generator = new System.Random(seed); }

        public static float value { get { return (float)(_generator.Next() / (double)(int.MaxValue - 1)); } }

        public static float Range(float min, float max) { return min + (max - min) * value; }

        public static int Range(int min, int max)
        {
            if (min < max)
                return _generator.Next(min, max);
            if (min > max)
                return min - _generator.Next(0, min - max);
            return min;
        }

        public static float RandomRange(float min, float max) { return Range(min, max); }
    }
}
