/*
 * Holds baked root-motion tables for three clips as a static lookup; nothing in this class reads
 * them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SasukeShippudenMod.Survivors.SasukeShippuden
{
    // Per-clip root-motion offsets, keyed by clip name, sampled at framesPerSecond.
    public static class SasukeRootMotion
    {
        /// <summary>
        /// The dictionary's default string comparer is ordinal and case-sensitive, so a key must
        /// match the clip name exactly, and the indexer throws for a clip with no entry. readonly
        /// fixes only the dictionary reference; its entries and arrays stay writable and are shared
        /// by every caller.
        /// </summary>
        public static readonly Dictionary<string, float[]> paths = new Dictionary<string, float[]>
        {
            { "dsh0l", new float[] { 0, 0, 0, 0, 0.975f, 0, 0, 1.2f, 0, 0, 1.313f, 0, 0, 1.489f, 0, 0, 1.583f, 0, 0, 0.137f, 0, 0, -1.532f, 0, 0, -1.844f, 0, 0, -1.96f, 0, 0, -1.976f, 0, 0, -1.358f, 0.012f, 0, -0.745f, 0.006f, 0, -0.304f, 0, 0, 0.186f, 0, 0, 0.549f, 0, 0, 0.692f, 0, 0, 0.744f, 0, 0, 0.755f, 0, 0, 0.766f, 0, 0, 0.773f, 0, 0, 0.719f, 0, 0, 0.612f, 0, 0, 0.482f, 0, 0, 0.345f, 0, 0, 0.214f, 0, 0, 0.103f, 0, 0, 0.027f, 0, 0, -0.002f, 0, 0, -0.002f, 0, 0, -0.002f, 0, 0, -0.002f, 0 } },
            { "seal_cdsh0l", new float[] { 0, 0, 0, 0, -0.77f, 0, 0, -1.6f, 0, 0, -1.698f, 0, 0, -1.759f, 0, 0, -1.791f, 0, 0, -1.8f, 0, 0, 0, 0, 0, 1.054f, 0, 0, 1.6f, 0, 0, 1.698f, 0, 0, 1.759f, 0, 0, 1.791f, 0, 0, 1.8f, 0, 0, 0, 0, 0, 0, 0 } },
            { "skl2_l2", new float[] { 0, 0, 0, 0, 0.95f, 0, 0, 1.9f, 0, 0, 2.1f, 0, 0, 2.152f, 0, 0, 2.176f, 0, 0, 2.2f, 0, 0, 1.38f, 0, 0, 0.56f, 0, 0, -0.26f, 0, 0, -1.08f, 0, 0, -1.9f, 0, 0, -2.1f, 0, 0, -2.159f, 0, 0, -2.191f, 0, 0, -2.2f, 0, 0, -1.503f, 0, 0, -0.756f, 0, 0, 0, 0 } }
        };

        /// <summary>
        /// At 30 frames per second, frame 15 falls at 0.5 seconds.
        /// </summary>
        public const float framesPerSecond = 30f;
    }
}
