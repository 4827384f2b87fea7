// Stand-in for Unity's UnityEngine.Collider: the members the mod calls, not the real library.

namespace UnityEngine
{
    // A shape the physics queries see while it is enabled and its object live (Physics).
    public partial class Collider : Component
    {
        public bool enabled { get; set; } = true;

        // The shape in world space as a capsule: the segment a–b swept by radius (a sphere when
        // a = b). False for a collider without a shape here (the ground is handled by Physics).
        internal virtual bool WorldShape(out Vector3 a, out Vector3 b, out float radius)
        {
            a = b = default;
            radius = 0f;
            return false;
        }

        // The point of the collider nearest to position (position itself when inside).
        internal Vector3 ClosestPoint(Vector3 position)
        {
            if (this is BoxCollider box) return box.Nearest(position);
            if (!WorldShape(out Vector3 a, out Vector3 b, out float radius)) return position;
            Vector3 core = Physics.ClosestOnSegment(position, a, b);
            Vector3 away = position - core;
            return away.magnitude <= radius ? position : core + away.normalized * radius;
        }

        internal static float MaxScale(Vector3 s) => Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
    }
}
