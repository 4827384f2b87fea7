// Stand-in for Unity's UnityEngine.Bounds: the members the mod calls, not the real library.

namespace UnityEngine
{
    // An axis-aligned box by its center and size.
    public partial struct Bounds
    {
        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            extents = size * 0.5f;
        }

        internal Vector3 center { get; private set; }

        internal Vector3 extents { get; private set; }

        public Vector3 max => center + extents;

        // Grows the box just enough to take in the point.
        internal void Encapsulate(Vector3 point)
        {
            Vector3 low = Vector3.Min(center - extents, point);
            Vector3 high = Vector3.Max(max, point);
            extents = (high - low) * 0.5f;
            center = low + extents;
        }
    }
}
