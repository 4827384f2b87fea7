// Stand-in for Unity's UnityEngine.SphereCollider: the members the mod calls, not the real library.

namespace UnityEngine
{
    public partial class SphereCollider : Collider
    {
        public float radius { get; set; } = 0.5f;

        // Scaled by the largest of the object's scales, as Unity does.
        internal override bool WorldShape(out Vector3 a, out Vector3 b, out float worldRadius)
        {
            a = b = transform.position;
            worldRadius = radius * MaxScale(transform.lossyScale);
            return true;
        }
    }
}
