// Stand-in for Unity's UnityEngine.CapsuleCollider: the members the mod calls, not the real library.

namespace UnityEngine
{
    // Upright: its axis is its object's up.
    public partial class CapsuleCollider : Collider
    {
        internal Vector3 center { get; set; }

        internal float radius { get; set; } = 0.5f;

        internal float height { get; set; } = 2f;

        internal override bool WorldShape(out Vector3 a, out Vector3 b, out float worldRadius)
        {
            float half = Mathf.Max(0f, height * 0.5f - radius);
            a = transform.TransformPoint(center - Vector3.up * half);
            b = transform.TransformPoint(center + Vector3.up * half);
            Vector3 s = transform.lossyScale;
            worldRadius = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.z));
            return true;
        }
    }
}
