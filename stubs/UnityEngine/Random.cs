// Stand-in for the engine's Random (UnityEngine): seeded anew on each start (EngineHost.Resetting), as the engine does.
namespace UnityEngine
{
    public static class Random
    {
        static System.Random rng = new System.Random();
        static Random() { EngineHost.Resetting += () => rng = new System.Random(); }
        /// <summary>
        /// Numbers come from System.Random, not the engine's generator, so sequences differ from
        /// the engine's.
        /// </summary>
        public static float value => (float)(rng.Next(0, 0x1000001) / (double)0x1000000);
        public static float Range(float min, float max) => min + (max - min) * value;
        public static int Range(int min, int max) => min == max ? min : min < max ? rng.Next(min, max) : rng.Next(max + 1, min + 1);
        public static Vector2 insideUnitCircle
        {
            get { float a = value * 2f * Mathf.PI, r = Mathf.Sqrt(value); return new Vector2(Mathf.Cos(a) * r, Mathf.Sin(a) * r); }
        }
        public static Vector3 onUnitSphere
        {
            get { float z = Range(-1f, 1f), a = value * 2f * Mathf.PI, r = Mathf.Sqrt(1f - z * z); return new Vector3(Mathf.Cos(a) * r, Mathf.Sin(a) * r, z); }
        }
        public static Vector3 insideUnitSphere => onUnitSphere * (float)System.Math.Pow(value, 1.0 / 3.0);
    }
}
