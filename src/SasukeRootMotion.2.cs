/*
 * Holds fixed numeric paths for three named animations plus a frames-per-second constant. The
 * class only stores them, and readers look the paths up by key.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SasukeShippudenMod.Survivors.SasukeShippuden
{
    public static class SasukeRootMotion
    {
        /// <summary>
        /// If each group of three values is one frame, a path with n groups lasts n / 30 seconds;
        /// dsh0l has 32 groups, or about 1.07 s.
        /// </summary>
        public const float framesPerSecond = 30f;

        /// <summary>
        /// Each array's length is a multiple of three: dsh0l has 96 values, seal_cdsh0l 48 and
        /// skl2_l2 60. In each group, the first and third values stay at or near zero and only the
        /// second changes, so the motion runs along one axis. The dictionary is readonly but its
        /// arrays are not, so a write to an element changes it for every reader.
        /// </summary>
        public static readonly Dictionary<string, float[]> paths = new Dictionary<string, float[]>
        {
            {
                "dsh0l", new float[]
                {
                    -0.000f, -0.000f, 0.000f, -0.000f, 0.975f, 0.000f, -0.000f, 1.200f, 0.000f, -0.000f, 1.313f, 0.000f, -0.000f, 1.489f, 0.000f, -0.000f, 1.583f, 0.000f, -0.000f, 0.137f, 0.000f, -0.000f, -1.532f, 0.000f, -0.000f, -1.844f, 0.000f, -0.000f, -1.960f, 0.000f,
                    -0.000f, -1.976f, 0.000f, -0.000f, -1.358f, 0.012f, -0.000f, -0.745f, 0.006f, -0.000f, -0.304f, 0.000f, -0.000f, 0.186f, 0.000f, -0.000f, 0.549f, 0.000f, -0.000f, 0.692f, 0.000f, -0.000f, 0.744f, 0.000f, -0.000f, 0.755f, 0.000f, -0.000f, 0.766f, 0.000f,
                    -0.000f, 0.773f, 0.000f, -0.000f, 0.719f, 0.000f, -0.000f, 0.612f, 0.000f, -0.000f, 0.482f, 0.000f, -0.000f, 0.345f, 0.000f, -0.000f, 0.214f, 0.000f, -0.000f, 0.103f, 0.000f, -0.000f, 0.027f, 0.000f, -0.000f, -0.002f, 0.000f, -0.000f, -0.002f, 0.000f,
                    -0.000f, -0.002f, 0.000f, -0.000f, -0.002f, 0.000f
                }
            },
            {
                "seal_cdsh0l", new float[]
                {
                    -0.000f, -0.000f, 0.000f, -0.000f, -0.770f, 0.000f, -0.000f, -1.600f, 0.000f, -0.000f, -1.698f, 0.000f, -0.000f, -1.759f, 0.000f, -0.000f, -1.791f, 0.000f, -0.000f, -1.800f, 0.000f, -0.000f, -0.000f, 0.000f, -0.000f, 1.054f, 0.000f, -0.000f, 1.600f, 0.000f,
                    -0.000f, 1.698f, 0.000f, -0.000f, 1.759f, 0.000f, -0.000f, 1.791f, 0.000f, -0.000f, 1.800f, 0.000f, -0.000f, -0.000f, 0.000f, -0.000f, -0.000f, 0.000f
                }
            },
            {
                "skl2_l2", new float[]
                {
                    -0.000f, -0.000f, 0.000f, -0.000f, 0.950f, 0.000f, -0.000f, 1.900f, 0.000f, -0.000f, 2.100f, 0.000f, -0.000f, 2.152f, 0.000f, -0.000f, 2.176f, 0.000f, -0.000f, 2.200f, 0.000f, -0.000f, 1.380f, 0.000f, -0.000f, 0.560f, 0.000f, -0.000f, -0.260f, 0.000f,
                    -0.000f, -1.080f, 0.000f, -0.000f, -1.900f, 0.000f, -0.000f, -2.100f, 0.000f, -0.000f, -2.159f, 0.000f, -0.000f, -2.191f, 0.000f, -0.000f, -2.200f, 0.000f, -0.000f, -1.503f, 0.000f, -0.000f, -0.756f, 0.000f, -0.000f, -0.000f, 0.000f
                }
            }
        };
    }
}
