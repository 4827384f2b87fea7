// Stand-in for Unity's UnityEngine.BoxCollider: the members the example calls, not the real library.

namespace UnityEngine
{
    // A box turned with its object, its size scaled by the object's scale (Physics).
    public partial class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;

        // The box in world space: its centre, turn and half extents.
        internal void Frame(out Vector3 middle, out Quaternion turn, out Vector3 half)
        {
            middle = transform.position;
            turn = transform.rotation;
            Vector3 s = transform.lossyScale;
            half = new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), Mathf.Abs(size.z * s.z)) * 0.5f;
        }

        // The point of the box nearest to position (position itself when inside).
        internal Vector3 Nearest(Vector3 position)
        {
            Frame(out Vector3 middle, out Quaternion turn, out Vector3 half);
            Vector3 local = Quaternion.Inverse(turn) * (position - middle);
            for (int i = 0; i < 3; i++) local[i] = Mathf.Clamp(local[i], -half[i], half[i]);
            return middle + turn * local;
        }

        // For a point inside: the outward normal of the nearest face and how deep the point is.
        internal Vector3 Face(Vector3 position, out float depth)
        {
            Frame(out Vector3 middle, out Quaternion turn, out Vector3 half);
            Vector3 local = Quaternion.Inverse(turn) * (position - middle);
            int axis = 0;
            depth = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float inside = half[i] - Mathf.Abs(local[i]);
                if (inside < depth)
                {
                    depth = inside;
                    axis = i;
                }
            }
            Vector3 normal = Vector3.zero;
            normal[axis] = local[axis] < 0f ? -1f : 1f;
            return turn * normal;
        }
    }
}
