// Stand-in for Unity's Random: seeded pseudo-random numbers (seed from env GAME_RANDOM_SEED, else a fixed one; Player.Reset re-seeds) with Unity's ranges: int max exclusive, float max inclusive.
using System;

namespace UnityEngine
{
    public static class Random
    {
        static System.Random s_random = NewGenerator();

        static System.Random NewGenerator()
        {
            int seed;
            return new System.Random(int.TryParse(Environment.GetEnvironmentVariable("GAME_RANDOM_SEED"), out seed) ? seed : 12345);
        }

        internal static void Reset() { s_random = NewGenerator(); }

        public static int Range(int min, int max) { return min < max ? s_random.Next(min, max) : min; }

        public static float Range(float min, float max) { return min + (float)s_random.NextDouble() * (max - min); }
    }
}
