// Stand-in for UnityEngine.Random: one seedable generator shared by the whole game.
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static int s_Seed = Environment.TickCount;
        private static System.Random s_Rng = new System.Random(s_Seed);

        public static void InitState(int seed)
        {
            s_Seed = seed;
            s_Rng = new System.Random(seed);
        }

        [Obsolete("Use Random.InitState")]
        public static int seed { get { return s_Seed; } set { InitState(value); } }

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

        public static Vector2 insideUnitCircle
        {
            get
            {
                while (true)
                {
                    Vector2 v = new Vector2(Range(-1f, 1f), Range(-1f, 1f));
                    if (v.sqrMagnitude <= 1f) return v;
                }
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                while (true)
                {
                    Vector3 v = insideUnitSphere;
                    if (v.sqrMagnitude > 1e-4f) return v.normalized;
                }
            }
        }

        // Uniform over rotations: a point drawn evenly inside the 4D unit ball, normalised.
        public static Quaternion rotation
        {
            get
            {
                while (true)
                {
                    Quaternion q = new Quaternion(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    float n = Quaternion.Dot(q, q);
                    if (n <= 1f && n > 1e-4f) return q.normalized;
                }
            }
        }
    }
}
