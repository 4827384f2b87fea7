using System.Collections.Generic;
using RoR2;
using SasukeShippudenMod.Survivors.SasukeShippuden.SkillStates;
using UnityEngine;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Boss
{
    // The summoned serpent, built from the Manda snake shape.
    //
    // The shape is bent along a path round the arena every frame: a head that comes round the
    // room, a jaw that opens and closes, and a body that follows it down out of sight at the end.
    public class BossSnake : MonoBehaviour
    {
        public struct Times
        {
            public float peek, sweep, sweepEnd, bite, biteEnd, end;
        }

        /// <summary>
        /// Each phase starts where the one before ends: peek 2.6, sweep 3.6, sweepEnd 5.8, bite
        /// 7.0, biteEnd 7.45, end 9.25 s. HeadAlong and Jaw repeat these spans (1, 2.2, 0.45, 1.8
        /// s) as literals, so a change here has to be made there too.
        /// </summary>
        public static Times Timeline
        {
            get
            {
                Times t = default;
                t.peek = 2.6f;
                t.sweep = t.peek + 1f;
                t.sweepEnd = t.sweep + 2.2f;
                t.bite = t.sweepEnd + 1.2f;
                t.biteEnd = t.bite + 0.45f;
                t.end = t.biteEnd + 1.8f;
                return t;
            }
        }

        /// <summary>
        /// 9.25 s with the current offsets; Update destroys the object once its age reaches this.
        /// </summary>
        public static float Duration => Timeline.end;

        readonly SnakePath path = new SnakePath();
        SnakeShape shape;

        float scale, girth, headLength, length, thickness;
        float sStart, sPeek, sLapEnd, sRear, sFar;
        Vector3 peekPoint, farPoint, waterPoint;

        void Start()
        {
            EffectData data = GetComponent<EffectComponent>().effectData;
            shape = SnakeShape.Get();
            // Without effect data or a usable shape the object goes before any mesh exists, which
            // is why Update and LateUpdate return early on a missing mesh.
            if (data == null || shape == null || shape.length <= 0f)
            {
                Destroy(gameObject);
                return;
            }

            // The path and the vertices are in world space, so the object sits at the origin with
            // no rotation for them to land where they are computed.
            transform.position = Vector3.zero;
            transform.rotation = Quaternion.identity;

            // The whole shape is fitted to 85 units of path whatever its own size. With
            // shape.length 17 and neck 3: scale 5, headLength 3 × 5 × 1.4 = 21, length 14 × 5 + 21
            // = 91.
            scale = 85f / shape.length;
            girth = 1.4f;
            headLength = shape.neck * scale * girth;
            length = (shape.length - shape.neck) * scale + headLength;
            thickness = shape.thickness * scale * girth;

            Vector3 facing = data.rotation * Vector3.forward;
            // data.scale is the arena radius and genericFloat the pool depth. The angle is the
            // facing in the x-z plane, in degrees from +x.
            Build(data.origin, data.scale, data.genericFloat, Mathf.Atan2(facing.z, facing.x) * Mathf.Rad2Deg);
            BuildMesh();

            Util.PlaySound(SasukeSounds.mandaCharge, gameObject);
            Dust(waterPoint, 6f);
        }

        static Vector3 Round(Vector3 center, float degrees, float radius, float height)
        {
            float r = degrees * Mathf.Deg2Rad;
            return center + new Vector3(Mathf.Cos(r) * radius, height, Mathf.Sin(r) * radius);
        }

        static Vector3 Out(float degrees)
        {
            float r = degrees * Mathf.Deg2Rad;
            return new Vector3(Mathf.Cos(r), 0f, Mathf.Sin(r));
        }

        // One lap round the arena, then up the wall, across the middle of the room to the far side,
        // and down out of sight at the end.
        void Build(Vector3 center, float radius, float depth, float a0)
        {
            List<Vector3> points = new List<Vector3>();
            List<Vector3> ups = new List<Vector3>();
            float body = thickness * 0.5f;
            // The lap runs just outside the radius, so the body passes round the edge rather than
            // through the floor.
            float wall = radius + thickness * 0.6f + 1.5f;

            // lifts off the pool and runs the circumference
            for (float a = a0 - 360f; a <= a0 - 20f; a += 12f)
            {
                // From a0 − 360 to a0 − 24 in 12° steps is 29 points. k climbs from 0 to just
                // under 1, taking the body from below the pool depth up to just under the surface.
                float k = Mathf.InverseLerp(a0 - 360f, a0 - 20f, a);
                points.Add(Round(center, a, wall, Mathf.Lerp(-depth - 2f, -thickness * 1.2f, k)));
                ups.Add(Out(a));
            }

            points.Add(Round(center, a0 - 8f, radius + 1.5f, body + 0.5f));
            ups.Add(Vector3.up);

            // the head appears on the facing side and comes round the pool
            peekPoint = Round(center, a0, radius - 1f, body + 4f);
            points.Add(peekPoint);
            ups.Add(Vector3.up - Out(a0) * 0.5f);

            float inner = radius - 3f;
            for (float a = a0 + 14f; a <= a0 + 300f; a += 10f)
            {
                points.Add(Round(center, a, inner, body));
                ups.Add(Vector3.up);
            }

            // up the wall, then across the middle of the room and down at the far side
            float across = a0 + 300f;
            Vector3 rear = Round(center, across, radius - 4f, 11f);
            points.Add(rear);
            ups.Add(Out(across) + Vector3.up);
            points.Add(center + Vector3.up * (body + 1.5f));
            ups.Add(Vector3.up);
            farPoint = Round(center, across + 180f, radius - 2f, body + 0.5f);
            points.Add(farPoint);
            ups.Add(Vector3.up);
            points.Add(Round(center, across + 180f, radius + 4f, -4f));
            ups.Add(Out(across + 180f));
            points.Add(Round(center, across + 180f, wall, -40f));
            ups.Add(Out(across + 180f));
            // The tail drops depth + length + 30 below the floor, so the head's last run (sFar +
            // length + 25) stays on the path and the whole body can sink out of sight.
            points.Add(Round(center, across + 180f, wall, -depth - length - 30f));
            ups.Add(Out(across + 180f));

            List<Vector3> s = new List<Vector3>();
            List<Vector3> u = new List<Vector3>();
            // points and ups are added in pairs, so both lists always hold the same count.
            SnakePath.Smooth(points, ups, 6, s, u);
            path.Add(s, u);

            waterPoint = points[0] + Vector3.up * 2f;

            // HeadAlong lerps between these marks in this order, so each one is looked up after
            // the one before it.
            sStart = path.Nearest(Round(center, a0 - 360f, wall, -depth), 0f);
            sPeek = path.Nearest(peekPoint, sStart);
            sLapEnd = path.Nearest(Round(center, across, inner, body), sPeek);
            sRear = path.Nearest(rear, sLapEnd);
            sFar = path.Nearest(farPoint, sRear);
        }

        // Where the head is along the path at time t.
        float HeadAlong(float t)
        {
            Times pace = Timeline;
            if (t < pace.peek)
            {
                // Starts in the water and climbs out.
                float k = t / pace.peek;
                // At k = 0 this gives 0, at k = 0.5 it gives 0.65 and at k = 1 it gives 1, so it
                // starts quick and slows into the peek.
                return Mathf.Lerp(sStart, sPeek, 1f - (1f - k) * (1f - k) * 0.6f - 0.4f * (1f - k));
            }
            if (t < pace.sweep)
            {
                // sways forward and back at the peek
                return sPeek + 0.8f * Mathf.Sin((t - pace.peek) / 1f * Mathf.PI);
            }
            if (t < pace.sweepEnd)
            {
                return Mathf.Lerp(sPeek, sLapEnd, (t - pace.sweep) / 2.2f);
            }
            if (t < pace.bite)
            {
                // It gets there in 0.6 s and holds at sRear for the rest of the 1.2 s while the
                // jaw keeps opening.
                return Mathf.Lerp(sLapEnd, sRear, Mathf.SmoothStep(0f, 1f, Mathf.Clamp01((t - pace.sweepEnd) / 0.6f)));
            }
            if (t < pace.biteEnd)
            {
                // the bite: from the wall across to the far side
                return Mathf.Lerp(sRear, sFar, (t - pace.bite) / 0.45f);
            }
            // goes down out of sight
            return Mathf.Lerp(sFar, sFar + length + 25f, Mathf.Clamp01((t - pace.biteEnd) / 1.8f));
        }

        // How far the jaw is open: it snaps at the peek, opens wide before the bite and shuts on it.
        float Jaw(float t)
        {
            Times pace = Timeline;
            if (t < pace.peek - 0.2f)
            {
                return 0f;
            }
            if (t < pace.sweep)
            {
                // The jaw snaps between 2° and 34° at 9 rad/s. It starts 0.2 s early, where 18 +
                // 16·sin(−1.8) ≈ 2.4°, so there is no jump from closed.
                return 18f + 16f * Mathf.Sin((t - pace.peek) * 9f);
            }
            if (t < pace.sweepEnd)
            {
                return 8f;
            }
            if (t < pace.bite)
            {
                return Mathf.Lerp(8f, 40f, Mathf.Clamp01((t - pace.sweepEnd) / 1.2f));
            }
            if (t < pace.biteEnd)
            {
                // The jaw shuts from 40° to 4° over the bite, then drops to 0 once the bite is
                // over.
                return Mathf.Lerp(40f, 4f, (t - pace.bite) / 0.45f);
            }
            return 0f;
        }

        void BuildMesh()
        {
            int n = shape.along.Length;
            vertices = new Vector3[n];
            normals = new Vector3[n];

            mesh = new Mesh
            {
                name = "SasukeBossSnake"
            };
            mesh.MarkDynamic();
            mesh.vertices = vertices;
            mesh.normals = normals;
            mesh.uv = shape.uv;

            // There is a mouth sub-mesh only when both a mouth material and mouth triangles exist;
            // otherwise everything is drawn with the body material.
            bool split = shape.mouthMaterial && shape.mouthTriangles.Length > 0;
            mesh.subMeshCount = split ? 2 : 1;
            mesh.SetTriangles(shape.triangles, 0);
            if (split)
            {
                mesh.SetTriangles(shape.mouthTriangles, 1);
            }

            gameObject.AddComponent<MeshFilter>().sharedMesh = mesh;
            // the mouth is a sub-mesh of its own with its own material
            MeshRenderer mr = gameObject.AddComponent<MeshRenderer>();
            mr.sharedMaterials = split ? new Material[] { shape.material, shape.mouthMaterial } : new Material[] { shape.material };
            mr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
        }

        void Dust(Vector3 at, float size)
        {
            if (SasukeAssets.snakeDustEffect)
            {
                EffectManager.SpawnEffect(SasukeAssets.snakeDustEffect, new EffectData { origin = at, scale = size }, false);
            }
        }

        const float dustInterval = 0.12f;

        Mesh mesh;
        Vector3[] vertices, normals;
        float age, nextDust;
        bool hissed, bit;

        void Update()
        {
            if (!mesh)
            {
                return;
            }
            age += Time.deltaTime;
            Times pace = Timeline;

            if (!hissed && age >= pace.peek)
            {
                hissed = true;
                Util.PlaySound(SasukeSounds.mandaCharge, gameObject);
                Dust(peekPoint, 5f);
            }
            // The bite sound plays halfway through the 0.45 s bite.
            if (!bit && age >= pace.bite + 0.225f)
            {
                bit = true;
                Util.PlaySound(SasukeSounds.mandaSlam, gameObject);
            }
            // While the head is still under water, dust is thrown every 0.24 s.
            if (age < pace.peek && age >= nextDust)
            {
                nextDust = age + dustInterval * 2f;
                Dust(waterPoint, 4f);
            }

            if (age >= pace.end)
            {
                Destroy(gameObject);
            }
        }

        void LateUpdate()
        {
            if (!mesh)
            {
                return;
            }

            float tip = HeadAlong(age);
            float jaw = Jaw(age) * Mathf.Deg2Rad;
            float cos = Mathf.Cos(jaw);
            float sin = Mathf.Sin(jaw);
            // tip is the front of the head along the path, and head is where the head meets the
            // body, headLength behind it.
            float head = tip - headLength;
            float barrel = scale * girth;

            Vector3 start, tangent, up;
            path.Sample(head, out start, out tangent, out up);
            Vector3 side0 = Vector3.Cross(up, -tangent);

            // The bounds start inside out, so the first vertex sets both corners.
            Vector3 low = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            Vector3 high = -low;

            int n = vertices.Length;
            for (int i = 0; i < n; i++)
            {
                float a = shape.along[i];
                float w = shape.up[i];

                // The jaw moves here rather than on the mesh: the jaw's vertices turn round the
                // hinge, weighted by how much of the jaw they belong to.
                if (shape.jaw[i] > 0f)
                {
                    // This turns the point in the (along, up) plane round the hinge by the jaw
                    // angle.
                    float da = shape.hingeAlong - a;
                    float dw = w - shape.hingeUp;
                    float ra = da * cos + dw * sin;
                    float rw = -da * sin + dw * cos;
                    a = Mathf.Lerp(a, shape.hingeAlong - ra, shape.jaw[i]);
                    w = Mathf.Lerp(w, shape.hingeUp + rw, shape.jaw[i]);
                }

                Vector3 c, t, u, s;
                float widen;
                // Along values below neck are the head, laid straight ahead of the path along its
                // tangent, so it keeps its shape on curves. Everything behind it follows the path
                // at scale per unit, without girth, giving a body length of (length − neck) ×
                // scale.
                if (a < shape.neck)
                {
                    // the head runs straight on from where the path ends, along its tangent
                    c = start + tangent * ((shape.neck - a) * barrel);
                    t = tangent;
                    u = up;
                    s = side0;
                    widen = 1f;
                }
                else
                {
                    path.Sample(head - (a - shape.neck) * scale, out c, out t, out u);
                    s = Vector3.Cross(u, -t);
                    widen = girth;
                }

                Vector3 v = c + s * (shape.side[i] * barrel) + u * (w * barrel);
                vertices[i] = v;
                normals[i] = (-t * (shape.normalAlong[i] * widen) + s * shape.normalSide[i] + u * shape.normalUp[i]).normalized;
                low = Vector3.Min(low, v);
                high = Vector3.Max(high, v);
            }

            mesh.vertices = vertices;
            mesh.normals = normals;
            // the vertices move every frame, so the bounds follow them or the renderer gets culled
            mesh.bounds = new Bounds((low + high) * 0.5f, high - low);
        }

        void OnDestroy()
        {
            if (mesh)
            {
                Destroy(mesh);
            }
        }
    }
}
