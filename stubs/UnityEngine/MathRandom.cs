// Stand-in for UnityEngine.Random: one generator shared by the whole game.
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static int s_Seed = Environment.TickCount;
        private static System.Random s_Rng = new System.Random(s_Seed);

        // A fresh world (Engine.Reset) draws the same numbers each time.
        internal static void Reset() { s_Rng = new System.Random(0); }

        // [0, 1] with both ends reachable.
        public static float value { get { return s_Rng.Next(0, (1 << 24) + 1) / (float)(1 << 24); } }

        public static float Range(float min, float max) { return min + (max - min) * value; }

        // min inclusive, max exclusive; min when they are equal.
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            if (min < max) return (int)(min + (long)(s_Rng.NextDouble() * ((long)max - min)));
            return (int)(min - (long)(s_Rng.NextDouble() * ((long)min - max)));
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    Vector3 v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    if (v.sqrMagnitude <= 1f) return v;
                }
            }
        }
    }
}
