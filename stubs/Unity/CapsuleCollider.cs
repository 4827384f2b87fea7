// Stand-in for Unity's UnityEngine.CapsuleCollider: the members the mod calls, not the real library.

namespace UnityEngine
{
    public partial class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }

        public float radius { get; set; } = 0.5f;

        public float height { get; set; } = 2f;

        // The axis: 0 x, 1 y, 2 z.
        public int direction { get; set; } = 1;

        internal override bool WorldShape(out Vector3 a, out Vector3 b, out float worldRadius)
        {
            Vector3 axis = direction == 0 ? Vector3.right : direction == 2 ? Vector3.forward : Vector3.up;
            float half = Mathf.Max(0f, height * 0.5f - radius);
            a = transform.TransformPoint(center - axis * half);
            b = transform.TransformPoint(center + axis * half);
            Vector3 s = transform.lossyScale;
            float across = direction == 0 ? Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))
                : direction == 2 ? Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y))
                : Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.z));
            worldRadius = radius * across;
            return true;
        }
    }
}
