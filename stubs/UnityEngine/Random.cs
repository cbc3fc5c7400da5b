// Stand-in for UnityEngine.Random: seedable, deterministic random numbers.
namespace UnityEngine
{
    public static class Random
    {
        static int currentSeed = System.Environment.TickCount;
        static System.Random rng = new System.Random(currentSeed);

        /// <summary>
        /// The same seed repeats the same sequence here, but it is System.Random's sequence, not
        /// the one Unity gives for that seed.
        /// </summary>
        public static int seed { get { return currentSeed; } set { currentSeed = value; rng = new System.Random(value); } }

        // 0..1 inclusive.
        public static float value { get { return (float)(rng.Next(0, 16777217) / 16777216.0); } }

        // Max exclusive (unless min == max).
        public static int Range(int min, int max) { return min >= max ? min : rng.Next(min, max); }
        // Max inclusive.
        public static float Range(float min, float max) { return min + (max - min) * value; }

        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = rng.NextDouble() * 2 * System.Math.PI, r = System.Math.Sqrt(rng.NextDouble());
                return new Vector2((float)(r * System.Math.Cos(angle)), (float)(r * System.Math.Sin(angle)));
            }
        }
    }
}
