// Stand-in for the KizunaMod framework's KizunaLeap: a planned leap along an arc, not the real framework.
using UnityEngine;

namespace KizunaMod
{
    /// <summary>A leap from one spot to another over an arc, timed by its length.</summary>
    public partial struct KizunaLeap
    {
        private Vector3 from;
        private Vector3 to;
        /// <summary>How far the arc rises over the straight line at its middle.</summary>
        private float height;

        public float Duration { get; private set; }

        /// <summary>
        /// The leap takes its level length over speed, kept between shortest and longest seconds.
        /// A negative height picks one: a quarter of the length, at least 3 m.
        /// </summary>
        public static KizunaLeap Plan(Vector3 from, Vector3 to, float speed, float shortest, float longest, float height)
        {
            Vector3 flat = to - from;
            flat.y = 0f;
            float length = flat.magnitude;
            return new KizunaLeap
            {
                from = from,
                to = to,
                height = height < 0f ? Mathf.Max(3f, length * 0.25f) : height,
                Duration = Mathf.Clamp(length / Mathf.Max(0.1f, speed), shortest, longest)
            };
        }

        /// <summary>Where the leap is at progress f (0 at the start, 1 at the end).</summary>
        public Vector3 At(float f)
        {
            f = Mathf.Clamp01(f);
            return Vector3.Lerp(from, to, f) + Vector3.up * (4f * height * f * (1f - f));
        }

        /// <summary>Whether the leap is coming down at progress f.</summary>
        public bool Falling(float f)
        {
            return to.y - from.y + 4f * height * (1f - 2f * f) < 0f;
        }
    }
}
