// Stand-in for Unity's UnityEngine.Physics: the members the mod calls, not the real library.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Queries against the colliders that exist: every enabled SphereCollider, CapsuleCollider and
    /// BoxCollider on a live object (World) whose layer is in the mask, plus a flat ground at y = 0 on the
    /// game's "World" layer (11), which only masks holding that layer see. The ground is
    /// one-sided: it stops what comes from above. As in Unity, a cast or ray does not report a
    /// collider it starts inside (SphereCastAll
    /// reports those at distance 0, point zero, normal against the sweep). Nothing moves here:
    /// gravity is only read, and is the game's (0, -30, 0); Penetration tells the character motor
    /// how to push a capsule back out of a collider.
    /// </summary>
    public partial class Physics
    {
        private const int IgnoreRaycastLayer = 1 << 2;
        private const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        private const int AllLayers = ~0;

        // The game's "World" layer, the ground's.
        internal const int groundLayer = 11;

        public static Vector3 gravity { get; set; } = new Vector3(0f, -30f, 0f);

        static Collider groundCollider;

        // The collider a ground hit reports: a live object "Ground" on the World layer.
        internal static Collider ground
        {
            get
            {
                if (!groundCollider)
                {
                    var go = new GameObject("Ground");
                    go.layer = groundLayer;
                    groundCollider = go.AddComponent<Collider>();
                }
                return groundCollider;
            }
        }

        /// <summary>
        /// queryTriggerInteraction is ignored by every query here, and triggers are not told apart.
        /// Unity uses it, together with its global setting, to include or skip trigger colliders.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return First(Cast(origin, 0f, direction, maxDistance, layerMask, false), out hitInfo);
        }

        internal static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Raycast(origin, direction, out _, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return First(Cast(origin, radius, direction, maxDistance, layerMask, false), out hitInfo);
        }

        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            // Hits are sorted nearest first here. Unity's SphereCastAll returns hits in no set
            // order, so callers that need the nearest must sort them.
            return Cast(origin, radius, direction, maxDistance, layerMask, true).ToArray();
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return OverlapCapsule(position, position, radius, layerMask, queryTriggerInteraction);
        }

        public static Collider[] OverlapCapsule(Vector3 point0, Vector3 point1, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var found = new List<Collider>();
            if (InMask(layerMask, groundLayer) && Mathf.Min(point0.y, point1.y) - radius <= 0f) found.Add(ground);
            foreach (Collider c in Colliders(layerMask))
            {
                if (c is BoxCollider box)
                {
                    if ((BoxSegment(box, point0, point1, out Vector3 on) - on).magnitude <= radius) found.Add(c);
                    continue;
                }
                c.WorldShape(out Vector3 a, out Vector3 b, out float r);
                if (SegmentDistance(point0, point1, a, b) <= r + radius) found.Add(c);
            }
            return found.ToArray();
        }

        static bool First(List<RaycastHit> hits, out RaycastHit hit)
        {
            hit = hits.Count > 0 ? hits[0] : default;
            return hits.Count > 0;
        }

        static bool InMask(int mask, int layer) => (mask & (1 << layer)) != 0;

        static IEnumerable<Collider> Colliders(int mask)
        {
            World.colliders.RemoveAll(c => c.destroyed);
            foreach (Collider c in World.colliders.ToArray())
            {
                if (!c.enabled || !c.gameObject.activeInHierarchy || !InMask(mask, c.gameObject.layer)) continue;
                if (!(c is BoxCollider) && !c.WorldShape(out _, out _, out _)) continue;
                yield return c;
            }
        }

        // Sweeps a sphere (a ray when radius is 0), nearest hit first.
        static List<RaycastHit> Cast(Vector3 origin, float radius, Vector3 direction, float maxDistance, int mask, bool startOverlaps)
        {
            var hits = new List<RaycastHit>();
            Vector3 dir = direction.normalized;
            if (dir == Vector3.zero) return hits;

            if (InMask(mask, groundLayer))
            {
                if (origin.y < radius && origin.y > -radius)
                {
                    if (startOverlaps) hits.Add(new RaycastHit { collider = ground, distance = 0f, point = Vector3.zero, normal = -dir });
                }
                else if (origin.y >= radius && dir.y < 0f)
                {
                    float t = (origin.y - radius) / -dir.y;
                    if (t <= maxDistance)
                    {
                        Vector3 at = origin + dir * t;
                        hits.Add(new RaycastHit { collider = ground, distance = t, point = new Vector3(at.x, 0f, at.z), normal = Vector3.up });
                    }
                }
            }

            foreach (Collider c in Colliders(mask))
            {
                if (c is BoxCollider box)
                {
                    if ((origin - box.Nearest(origin)).magnitude <= radius)
                    {
                        if (startOverlaps) hits.Add(new RaycastHit { collider = c, distance = 0f, point = Vector3.zero, normal = -dir });
                    }
                    else if (BoxCast(box, origin, radius, dir, maxDistance, out RaycastHit boxHit)) hits.Add(boxHit);
                    continue;
                }
                c.WorldShape(out Vector3 a, out Vector3 b, out float r);
                float reach = r + radius;
                if ((origin - ClosestOnSegment(origin, a, b)).magnitude <= reach)
                {
                    if (startOverlaps) hits.Add(new RaycastHit { collider = c, distance = 0f, point = Vector3.zero, normal = -dir });
                    continue;
                }
                float t = RayCapsule(origin, dir, a, b, reach);
                if (t < 0f || t > maxDistance) continue;
                Vector3 center = origin + dir * t;
                Vector3 core = ClosestOnSegment(center, a, b);
                Vector3 normal = (center - core).normalized;
                hits.Add(new RaycastHit { collider = c, distance = t, point = core + normal * r, normal = normal });
            }
            return hits.OrderBy(h => h.distance).ToList();
        }

        // A sphere (a ray when radius is 0) swept from outside the box: the box grown by the
        // radius gives where to start, then the sphere is stepped on by its gap to the box.
        static bool BoxCast(BoxCollider box, Vector3 origin, float radius, Vector3 dir, float maxDistance, out RaycastHit hit)
        {
            hit = default;
            box.Frame(out Vector3 middle, out Quaternion turn, out Vector3 half);
            Quaternion back = Quaternion.Inverse(turn);
            Vector3 o = back * (origin - middle);
            Vector3 d = back * dir;
            float enter = float.NegativeInfinity, leave = float.PositiveInfinity;
            int axis = 0;
            for (int i = 0; i < 3; i++)
            {
                float h = half[i] + radius;
                if (Math.Abs(d[i]) < 1e-8f)
                {
                    if (Math.Abs(o[i]) > h) return false;
                    continue;
                }
                float t1 = (-h - o[i]) / d[i];
                float t2 = (h - o[i]) / d[i];
                if (t1 > t2)
                {
                    float swap = t1;
                    t1 = t2;
                    t2 = swap;
                }
                if (t1 > enter)
                {
                    enter = t1;
                    axis = i;
                }
                leave = Math.Min(leave, t2);
            }
            if (enter > leave || leave < 0f) return false;
            float t = Math.Max(enter, 0f);
            for (int n = 0; n < 32; n++)
            {
                if (t > maxDistance || t > leave) return false;
                Vector3 at = origin + dir * t;
                Vector3 onBox = box.Nearest(at);
                float gap = (at - onBox).magnitude - radius;
                if (gap < 1e-4f)
                {
                    Vector3 face = Vector3.zero;
                    face[axis] = d[axis] > 0f ? -1f : 1f;
                    Vector3 normal = radius > 0f ? (at - onBox).normalized : turn * face;
                    hit = new RaycastHit { collider = box, distance = t, point = onBox, normal = normal };
                    return true;
                }
                t += gap;
            }
            return false;
        }

        // The point of the box nearest to the segment a–b (onSegment: the segment's nearest),
        // found by projecting from one onto the other in turn.
        static Vector3 BoxSegment(BoxCollider box, Vector3 a, Vector3 b, out Vector3 onSegment)
        {
            onSegment = (a + b) * 0.5f;
            Vector3 onBox = box.Nearest(onSegment);
            for (int i = 0; i < 16; i++)
            {
                onSegment = ClosestOnSegment(onBox, a, b);
                Vector3 next = box.Nearest(onSegment);
                if ((next - onBox).sqrMagnitude < 1e-10f) break;
                onBox = next;
            }
            return onBox;
        }

        // How deep the capsule a–b of the given radius sinks into the collider, and the way out
        // (false when it does not, or when the cores cross and no way out can be told).
        internal static bool Penetration(Vector3 a, Vector3 b, float radius, Collider c, out Vector3 direction, out float distance)
        {
            direction = Vector3.zero;
            distance = 0f;
            Vector3 mine, theirs;
            float reach = radius;
            if (c is BoxCollider box)
            {
                theirs = BoxSegment(box, a, b, out mine);
                if ((mine - theirs).sqrMagnitude < 1e-10f)
                {
                    direction = box.Face(mine, out float deep);
                    distance = radius + deep;
                    return true;
                }
            }
            else if (c.WorldShape(out Vector3 ca, out Vector3 cb, out float r))
            {
                Closest(a, b, ca, cb, out mine, out theirs);
                reach += r;
                if ((mine - theirs).sqrMagnitude < 1e-10f) return false;
            }
            else return false;
            Vector3 gap = mine - theirs;
            direction = gap.normalized;
            distance = reach - gap.magnitude;
            return distance > 0f;
        }

        internal static Vector3 ClosestOnSegment(Vector3 p, Vector3 a, Vector3 b)
        {
            Vector3 ab = b - a;
            float len = Vector3.Dot(ab, ab);
            if (len < 1e-12f) return a;
            return a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / len);
        }

        // Distance along the unit ray to the capsule a–b of radius r, or -1 when missed.
        static float RayCapsule(Vector3 ro, Vector3 rd, Vector3 pa, Vector3 pb, float r)
        {
            Vector3 ba = pb - pa;
            float baba = Vector3.Dot(ba, ba);
            if (baba > 1e-10f)
            {
                Vector3 oa = ro - pa;
                float bard = Vector3.Dot(ba, rd);
                float baoa = Vector3.Dot(ba, oa);
                float rdoa = Vector3.Dot(rd, oa);
                float oaoa = Vector3.Dot(oa, oa);
                float k = baba - bard * bard;
                if (k > 1e-8f)
                {
                    float m = baba * rdoa - baoa * bard;
                    float c = baba * oaoa - baoa * baoa - r * r * baba;
                    float h = m * m - k * c;
                    if (h >= 0f)
                    {
                        float t = (-m - (float)Math.Sqrt(h)) / k;
                        float y = baoa + t * bard;
                        if (t >= 0f && y > 0f && y < baba) return t;
                    }
                }
            }
            float t1 = RaySphere(ro, rd, pa, r);
            float t2 = baba > 1e-10f ? RaySphere(ro, rd, pb, r) : -1f;
            if (t1 < 0f) return t2;
            if (t2 < 0f) return t1;
            return Math.Min(t1, t2);
        }

        static float RaySphere(Vector3 ro, Vector3 rd, Vector3 center, float r)
        {
            Vector3 oc = ro - center;
            float b = Vector3.Dot(oc, rd);
            float c = Vector3.Dot(oc, oc) - r * r;
            float h = b * b - c;
            if (h < 0f) return -1f;
            float t = -b - (float)Math.Sqrt(h);
            return t >= 0f ? t : -1f;
        }

        // The shortest distance between the segments p1–q1 and p2–q2.
        static float SegmentDistance(Vector3 p1, Vector3 q1, Vector3 p2, Vector3 q2)
        {
            Closest(p1, q1, p2, q2, out Vector3 c1, out Vector3 c2);
            return (c1 - c2).magnitude;
        }

        // The nearest points of the segments p1–q1 (c1) and p2–q2 (c2).
        static void Closest(Vector3 p1, Vector3 q1, Vector3 p2, Vector3 q2, out Vector3 c1, out Vector3 c2)
        {
            Vector3 d1 = q1 - p1;
            Vector3 d2 = q2 - p2;
            Vector3 r = p1 - p2;
            float a = Vector3.Dot(d1, d1);
            float e = Vector3.Dot(d2, d2);
            float f = Vector3.Dot(d2, r);
            float s;
            float t;
            const float eps = 1e-10f;
            if (a <= eps && e <= eps)
            {
                c1 = p1;
                c2 = p2;
                return;
            }
            if (a <= eps)
            {
                s = 0f;
                t = Mathf.Clamp01(f / e);
            }
            else
            {
                float c = Vector3.Dot(d1, r);
                if (e <= eps)
                {
                    t = 0f;
                    s = Mathf.Clamp01(-c / a);
                }
                else
                {
                    float b = Vector3.Dot(d1, d2);
                    float denom = a * e - b * b;
                    s = denom > eps ? Mathf.Clamp01((b * f - c * e) / denom) : 0f;
                    t = (b * s + f) / e;
                    if (t < 0f)
                    {
                        t = 0f;
                        s = Mathf.Clamp01(-c / a);
                    }
                    else if (t > 1f)
                    {
                        t = 1f;
                        s = Mathf.Clamp01((b - c) / a);
                    }
                }
            }
            c1 = p1 + d1 * s;
            c2 = p2 + d2 * t;
        }
    }
}
