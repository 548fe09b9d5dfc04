// Stand-in for Unity's Random: seeded, repeatable with InitState.
namespace UnityEngine
{
    public static class Random
    {
        static System.Random rng = new System.Random();

        public static void InitState(int seed) { rng = new System.Random(seed); }

        // A float in [0, 1], both ends included.
        public static float value => (float)(rng.Next(0, 16777217) / 16777216.0);

        // Floats: min and max both included.
        public static float Range(float min, float max) => min + (max - min) * value;

        // Ints: min included, max excluded; min when the range is empty.
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            return min < max ? rng.Next(min, max) : rng.Next(max + 1, min + 1);
        }
    }
}
