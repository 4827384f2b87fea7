// Stand-in for Unity's UnityEngine.Random: the members the mod calls, not the real library.
using System;

namespace UnityEngine
{
    // One source, seeded alike each start. Range with ints excludes max; with floats includes both ends.
    public partial class Random
    {
        static readonly System.Random source = new System.Random(0);

        // In [0, 1], both ends included.
        public static float value => (float)(source.Next(0, 16777217) / 16777216.0);

        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive) return minInclusive;
            if (maxExclusive > minInclusive) return minInclusive + source.Next(maxExclusive - minInclusive);
            // Unity swaps the ends: (max, min].
            return minInclusive - source.Next(minInclusive - maxExclusive);
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                while (true)
                {
                    var p = new Vector2(Range(-1f, 1f), Range(-1f, 1f));
                    if (p.sqrMagnitude <= 1f) return p;
                }
            }
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    var p = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    if (p.sqrMagnitude <= 1f) return p;
                }
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                while (true)
                {
                    Vector3 p = insideUnitSphere;
                    if (p.sqrMagnitude > 1e-4f) return p.normalized;
                }
            }
        }
    }
}
