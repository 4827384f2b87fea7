// Stand-in for the game (RoR2)'s RoR2.HitBox: the members the mod calls, not the real library.
using UnityEngine;
using RoR2;

namespace RoR2
{
    // A box an overlap attack strikes in: the unit cube of its transform (so its size is its scale).
    public partial class HitBox : global::UnityEngine.MonoBehaviour
    {
        // The point of the box nearest to point (point itself when inside).
        internal Vector3 ClosestPoint(Vector3 point)
        {
            Vector3 local = transform.InverseTransformPoint(point);
            var inside = new Vector3(Mathf.Clamp(local.x, -0.5f, 0.5f), Mathf.Clamp(local.y, -0.5f, 0.5f), Mathf.Clamp(local.z, -0.5f, 0.5f));
            return transform.TransformPoint(inside);
        }
    }
}
