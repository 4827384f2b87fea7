/*
 * Turns the snake prefab into per-vertex data once and keeps the result in a static cache. Read
 * bakes a throwaway instance and re-expresses each vertex and normal in a frame running from the
 * head bone toward the tail bone. SeatEyes then moves the eye vertices, and SplitMouth moves the
 * mouth's triangles onto a generated texture, in that order. SnakePath is separate from the
 * prefab: it resamples curves of points and up hints into points a tenth of a meter apart, each
 * with a smoothed frame. Both use the same terms, distance along a body plus side and up offsets,
 * and a SnakePath sample yields a point, tangent and up vector for an arc length.
 */
using System.Collections.Generic;
using System.Linq;
using RoR2;
using RoR2.Networking;
using UnityEngine;
using UnityEngine.Networking;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.SkillStates
{
    // The summoned snake's mesh, read once from its prefab at scale 1: each vertex's place along the
    // body (from the tail end), across it and up, its normal in the same frame, its jaw weight, the
    // eyes seated on the dark line beside them, and the mouth split off onto a material of its own.
    internal class SnakeShape
    {
        /// <summary>
        /// Indexed like the mesh's vertices. Forward points from the head bone toward the tail
        /// bone, so along is 0 at the vertex lying furthest toward the head and grows toward the
        /// tail. Side and up are offsets from the mean of the body's middle band.
        /// </summary>
        public float[] along;
        public float[] side;
        public float[] up;
        // the vertex normals in the same frame
        public float[] normalAlong;
        public float[] normalSide;
        public float[] normalUp;
        public float[] jaw;         // weight of the vertex moving with the jaw
        public int[] triangles;     // the body, without the mouth's triangles
        public int[] mouthTriangles; // the mouth's triangles, drawn by a material of their own
        public Vector2[] uv;        // the mouth vertices' rebased over the mouth's own bounds
        public Material material;
        public Material mouthMaterial;
        /// <summary>
        /// The largest along value, so along runs from 0 to length; neck, hingeAlong and hingeUp
        /// use the same units, all measured at scale 1.
        /// </summary>
        public float length;
        public float neck;
        public float hingeAlong;
        public float hingeUp;
        /// <summary>
        /// The side span of the vertices in the 30%–60% band of the length, or 0.5 when that band
        /// is empty; thickness likewise falls back to 0.4.
        /// </summary>
        public float width;
        public float thickness; // the body's vertical extent around its middle

        /// <summary>
        /// Filled by the first Get that finds the prefab and reads it. A failed read leaves this
        /// null, so the next Get tries again.
        /// </summary>
        static SnakeShape cached;

        public static SnakeShape Get()
        {
            if (cached == null && SasukeAssets.mandaPrefab)
            {
                cached = Read(SasukeAssets.mandaPrefab);
            }
            return cached;
        }

        static Transform Find(Transform root, string suffix)
        {
            // Includes inactive children and returns the first transform, in hierarchy order,
            // whose name ends with the suffix, or null.
            return root.GetComponentsInChildren<Transform>(true).FirstOrDefault(t => t.name.EndsWith(suffix));
        }

        static SnakeShape Read(GameObject prefab)
        {
            // A throwaway instance is read rather than the prefab, so its scale and animators can
            // be changed. The finally block destroys it on every path, including the early null
            // return.
            GameObject sample = Object.Instantiate(prefab, Vector3.zero, Quaternion.identity);
            try
            {
                sample.transform.localScale = Vector3.one; // read at scale 1
                foreach (Animator animator in sample.GetComponentsInChildren<Animator>(true))
                {
                    animator.enabled = false; // keep the prefab's pose while it is read
                }
                var renderer = sample.GetComponentInChildren<SkinnedMeshRenderer>(true);
                Transform root = sample.transform;
                Transform head = Find(root, " head01");
                // Falls back to the bone09 transform itself when no nub child matches.
                Transform tail = Find(root, " bone09nub") ?? Find(root, " bone09");
                if (!renderer || !head || !tail)
                {
                    Log.Error("the summoned snake's prefab has no skinned mesh or no head/tail bones");
                    return null;
                }
                var mesh = new Mesh();
                renderer.BakeMesh(mesh); // the posed mesh, model space
                // Both factors have unit scale, so this matrix only rotates and translates. That
                // lets MultiplyVector carry the normals with it below.
                Matrix4x4 modelToLocal = root.worldToLocalMatrix
                    * Matrix4x4.TRS(renderer.transform.position, renderer.transform.rotation, Vector3.one);
                Vector3[] vertices = mesh.vertices;
                Vector3[] normals = mesh.normals;
                // The head bone is the frame's origin. Upward is world up with its forward part
                // removed, and sideways completes the frame.
                Vector3 head0 = root.InverseTransformPoint(head.position);
                Vector3 forward = (root.InverseTransformPoint(tail.position) - head0).normalized;
                Vector3 upward = Vector3.ProjectOnPlane(Vector3.up, forward).normalized;
                Vector3 sideways = Vector3.Cross(upward, forward);
                int count = vertices.Length;
                var shape = new SnakeShape
                {
                    along = new float[count],
                    side = new float[count],
                    up = new float[count],
                    normalAlong = new float[count],
                    normalSide = new float[count],
                    normalUp = new float[count],
                    jaw = new float[count],
                    triangles = mesh.triangles,
                    uv = mesh.uv,
                    material = renderer.sharedMaterial
                };
                // The first pass stores positions relative to the head bone and finds the smallest
                // forward projection, which belongs to the head-most vertex. Subtracting it makes
                // along start at 0.
                var local = new Vector3[count];
                float tailAlong = float.MaxValue;
                for (int i = 0; i < count; i++)
                {
                    local[i] = modelToLocal.MultiplyPoint3x4(vertices[i]) - head0;
                    tailAlong = Mathf.Min(tailAlong, Vector3.Dot(local[i], forward));
                }
                for (int i = 0; i < count; i++)
                {
                    shape.along[i] = Vector3.Dot(local[i], forward) - tailAlong;
                    shape.length = Mathf.Max(shape.length, shape.along[i]);
                }
                // Only vertices between 30% and 60% of the length count toward the centre and the
                // spans, which keeps both ends of the body out of them; for length 10 that is
                // along 3 to 6.
                float sum = 0f, sumUp = 0f, sideMin = float.MaxValue, sideMax = float.MinValue, upMin = float.MaxValue, upMax = float.MinValue;
                int n = 0;
                for (int i = 0; i < count; i++)
                {
                    if (shape.along[i] < shape.length * 0.3f || shape.along[i] > shape.length * 0.6f)
                    {
                        continue;
                    }
                    float s = Vector3.Dot(local[i], sideways), u = Vector3.Dot(local[i], upward);
                    sum += s;
                    sumUp += u;
                    sideMin = Mathf.Min(sideMin, s);
                    sideMax = Mathf.Max(sideMax, s);
                    upMin = Mathf.Min(upMin, u);
                    upMax = Mathf.Max(upMax, u);
                    n++;
                }
                float center = n > 0 ? sum / n : 0f;
                float centerUp = n > 0 ? sumUp / n : 0f;
                shape.width = n > 0 ? sideMax - sideMin : 0.5f;
                shape.thickness = n > 0 ? upMax - upMin : 0.4f;
                for (int i = 0; i < count; i++)
                {
                    // Subtracting the band's mean puts side 0 on the body's middle line, which
                    // SeatEyes relies on to tell left from right.
                    shape.side[i] = Vector3.Dot(local[i], sideways) - center;
                    shape.up[i] = Vector3.Dot(local[i], upward) - centerUp;
                    // Normals go through the same rotation as positions and are renormalized.
                    Vector3 normal = modelToLocal.MultiplyVector(normals[i]).normalized;
                    shape.normalAlong[i] = Vector3.Dot(normal, forward);
                    shape.normalSide[i] = Vector3.Dot(normal, sideways);
                    shape.normalUp[i] = Vector3.Dot(normal, upward);
                }
                // Without a joe01 bone, hingeAlong and hingeUp stay 0, and the neck check below
                // falls back to its fixed share.
                Transform joe = Find(root, " joe01");
                if (joe)
                {
                    Vector3 hinge = root.InverseTransformPoint(joe.position) - head0;
                    shape.hingeAlong = Vector3.Dot(hinge, forward) - tailAlong;
                    shape.hingeUp = Vector3.Dot(hinge, upward) - centerUp;
                }
                shape.neck = shape.hingeAlong * 1.12f; // the head starts a little past the jaw hinge
                // without a plausible hinge, a fixed share of the length
                if (shape.neck < shape.length * 0.03f || shape.neck > shape.length * 0.1f)
                {
                    shape.neck = shape.length * 0.07f;
                }
                Mesh unbaked = renderer.sharedMesh;
                // Bone weights come from the unbaked mesh and are used only when its vertex count
                // matches the baked one. Otherwise every jaw weight stays 0 and SeatEyes is
                // skipped.
                BoneWeight[] weights = unbaked && unbaked.vertexCount == count ? unbaked.boneWeights : null;
                Transform[] bones = renderer.bones;
                if (weights != null && weights.Length == count && bones != null)
                {
                    // Marks bones by name; a null entry in renderer.bones counts as unmarked.
                    bool[] isJaw = bones.Select(b => b && (b.name.Contains("joe") || b.name.Contains("tongue"))).ToArray();
                    for (int i = 0; i < count; i++)
                    {
                        BoneWeight w = weights[i];
                        float js = 0f;
                        // Each vertex's jaw weight sums those of its four influences that fall on
                        // marked bones: a vertex split 0.6 on a joe bone and 0.4 elsewhere gets
                        // 0.6. Indices past the bone list are skipped.
                        if (w.boneIndex0 < isJaw.Length && isJaw[w.boneIndex0]) { js += w.weight0; }
                        if (w.boneIndex1 < isJaw.Length && isJaw[w.boneIndex1]) { js += w.weight1; }
                        if (w.boneIndex2 < isJaw.Length && isJaw[w.boneIndex2]) { js += w.weight2; }
                        if (w.boneIndex3 < isJaw.Length && isJaw[w.boneIndex3]) { js += w.weight3; }
                        shape.jaw[i] = js;
                    }
                    SeatEyes(shape, weights, bones);
                }
                // Only the baked copy is destroyed here; renderer.sharedMesh is left alone.
                Object.Destroy(mesh);
                // Must follow SeatEyes, which finds the dark line through OnDarkLine on the atlas UVs that
                // SplitMouth rewrites for the mouth's vertices.
                SplitMouth(shape);
                // The jaw count includes only vertices weighted more than 0.5 to jaw bones.
                Log.Info($"summoned snake read: {count} vertices, length {shape.length:0.00}, width {shape.width:0.00}, thickness {shape.thickness:0.00}, " +
                         $"head {shape.neck:0.00}, jaw hinge {shape.hingeAlong:0.00}, {shape.jaw.Count(w => w > 0.5f)} jaw vertices, " +
                         $"{shape.mouthTriangles.Length / 3} mouth triangles (at scale 1)");
                return shape;
            }
            finally
            {
                Object.Destroy(sample);
            }
        }

        // Whether a UV lies in the atlas strip of the dark line beside each eye.
        internal static bool OnDarkLine(Vector2 uv)
        {
            float u = uv.x - Mathf.Floor(uv.x);         // the atlas is read at the 0-1 tile
            float v = 1f - (uv.y - Mathf.Floor(uv.y));   // rows from the top
            // Bounds are in 256ths across and 512ths down. For example, uv (1.2, 0.95) wraps to u
            // 0.2 (51.2/256) and v 0.05 (25.6/512), which is inside both.
            return u > 35f / 256f && u < 65f / 256f && v > 5f / 512f && v < 65f / 512f;
        }

        // Moves each eye's vertices out of the socket its eyelid outlines, onto the dark line
        // beside it when there is one.
        static void SeatEyes(SnakeShape shape, BoneWeight[] weights, Transform[] bones)
        {
            // Adds up the weights of whichever of the four influence slots point at that bone
            // index.
            float Weight(BoneWeight h, int bone) =>
                (h.boneIndex0 == bone ? h.weight0 : 0f) + (h.boneIndex1 == bone ? h.weight1 : 0f) +
                (h.boneIndex2 == bone ? h.weight2 : 0f) + (h.boneIndex3 == bone ? h.weight3 : 0f);
            foreach (string letter in new[] { "l", "r" })
            {
                // Bones are looked up in renderer.bones so the indices match BoneWeight indices.
                int eyeBone = System.Array.FindIndex(bones, b => b && b.name.EndsWith("eye_" + letter));
                int lidBone = System.Array.FindIndex(bones, b => b && b.name.EndsWith(" " + letter + " eyelid"));
                if (eyeBone < 0 || lidBone < 0)
                {
                    Log.Warning($"the summoned snake: no eye_{letter} or {letter} eyelid bone, its eye left where it is");
                    continue;
                }
                var onEye = new List<int>();
                var onLid = new List<int>();
                Vector3 eyeCenter = Vector3.zero, socket = Vector3.zero, lidNormalSum = Vector3.zero;
                float lidMass = 0f;
                for (int i = 0; i < weights.Length; i++)
                {
                    // Positions here are (along, side, up): x is along, y side and z up in every
                    // vector that follows.
                    var position = new Vector3(shape.along[i], shape.side[i], shape.up[i]);
                    // A vertex over 0.5 on the eye bone moves with the eye. Any vertex over 0.02
                    // on the lid shapes the socket, in proportion to that weight.
                    if (Weight(weights[i], eyeBone) > 0.5f)
                    {
                        onEye.Add(i);
                        eyeCenter += position;
                    }
                    float lidWeight = Weight(weights[i], lidBone);
                    if (lidWeight > 0.02f)
                    {
                        onLid.Add(i);
                        socket += position * lidWeight;
                        lidNormalSum += new Vector3(shape.normalAlong[i], shape.normalSide[i], shape.normalUp[i]) * lidWeight;
                        lidMass += lidWeight;
                    }
                }
                // An eye is left untouched when it has no vertices, its lid carries no weight, or
                // the lid normals cancel out.
                if (onEye.Count == 0 || lidMass <= 0f || lidNormalSum.sqrMagnitude < 0.0001f)
                {
                    continue;
                }
                socket /= lidMass;                                     // the lid's weighted middle
                Vector3 lidNormal = lidNormalSum.normalized;           // the lid's weighted facing
                // out along that normal to the lid's outermost vertex
                float reach = onLid.Max(i => Vector3.Dot(new Vector3(shape.along[i], shape.side[i], shape.up[i]) - socket, lidNormal));
                // Measuring to the lid's outermost projection, rather than its middle, puts the
                // seat on the lid's outer surface.
                Vector3 seat = socket + lidNormal * reach;
                // the dark line's vertices on the eye's own side, level with the seat
                float sideSign = Mathf.Sign(eyeCenter.y);
                // Candidates lie on the eye's side, more than 0.05 from the middle line, and
                // within 0.12 of the seat along the body. Their UVs are still the atlas ones,
                // because SplitMouth has not yet run.
                List<int> gasket = Enumerable.Range(0, shape.along.Length)
                    .Where(i => OnDarkLine(shape.uv[i]) && Mathf.Sign(shape.side[i]) == sideSign
                                && Mathf.Abs(shape.side[i]) > 0.05f && Mathf.Abs(shape.along[i] - seat.x) < 0.12f)
                    .ToList();
                if (gasket.Count > 0)
                {
                    Vector3 middle = Vector3.zero, normal = Vector3.zero;
                    foreach (int i in gasket)
                    {
                        middle += new Vector3(shape.along[i], shape.side[i], shape.up[i]);
                        normal += new Vector3(shape.normalAlong[i], shape.normalSide[i], shape.normalUp[i]);
                    }
                    middle /= gasket.Count;
                    normal.Normalize();
                    // As with the lid, the seat moves to the outermost gasket vertex along the
                    // gasket's mean normal, measured from its centroid.
                    float outward = gasket.Max(i => Vector3.Dot(new Vector3(shape.along[i], shape.side[i], shape.up[i]) - middle, normal));
                    seat = middle + normal * outward;
                }
                else
                {
                    Log.Warning($"the summoned snake's eye {letter}: no dark line by it, left on the skin over its eyelid");
                }
                // Every eye vertex gets the same offset, from the eye's centroid to the seat, so
                // the eye keeps its shape; its normals are not changed.
                Vector3 delta = seat - eyeCenter / onEye.Count;
                foreach (int i in onEye)
                {
                    shape.along[i] += delta.x;
                    shape.side[i] += delta.y;
                    shape.up[i] += delta.z;
                }
                Log.Info(
                    $"the summoned snake's eye {letter}: {onEye.Count} vertices moved {delta.magnitude:0.000} m (along {delta.x:0.000}, side {delta.y:0.000}, up {delta.z:0.000}) into its socket");
            }
        }

        // The mouth is a swatch on the skin's atlas: u in [35/128, 51/128], v (rows from the top)
        // in [32/128, 48/128]. Triangles whose three vertices are all there go to a material of
        // their own with a generated texture, and those vertices' UVs are rebased over the mouth's
        // own bounds. The split is by triangle.
        static void SplitMouth(SnakeShape shape)
        {
            // Uses the same wrapping and top-down rows as OnDarkLine, but in 128ths: u from 35 to
            // 51 and v from 32 to 48.
            bool InSwatch(Vector2 uv)
            {
                float u = uv.x - Mathf.Floor(uv.x);
                float v = 1f - (uv.y - Mathf.Floor(uv.y));
                return u > 35f / 128f && u < 51f / 128f && v > 32f / 128f && v < 48f / 128f;
            }
            int count = shape.uv.Length;
            var inMouth = new bool[count];
            for (int i = 0; i < count; i++)
            {
                inMouth[i] = InSwatch(shape.uv[i]);
            }
            var body = new List<int>();
            var mouth = new List<int>();
            int[] t = shape.triangles;
            // All three corners must be in the swatch, so triangles that straddle the swatch edge
            // stay with the body.
            for (int i = 0; i < t.Length; i += 3)
            {
                var into = inMouth[t[i]] && inMouth[t[i + 1]] && inMouth[t[i + 2]] ? mouth : body;
                into.Add(t[i]);
                into.Add(t[i + 1]);
                into.Add(t[i + 2]);
            }
            shape.triangles = body.ToArray();
            shape.mouthTriangles = mouth.ToArray();
            // With no mouth triangles, the body keeps every triangle, mouthTriangles is empty,
            // mouthMaterial stays null and the UVs are unchanged.
            if (mouth.Count == 0)
            {
                Log.Warning("the summoned snake's mouth: no triangles drawn from its grey swatch (left white)");
                return;
            }
            // Bounds are taken over the mouth's vertices only; indices repeated across triangles
            // do not change the min and max.
            float a0 = float.MaxValue, a1 = float.MinValue, s0 = float.MaxValue, s1 = float.MinValue;
            foreach (int i in mouth)
            {
                a0 = Mathf.Min(a0, shape.along[i]);
                a1 = Mathf.Max(a1, shape.along[i]);
                s0 = Mathf.Min(s0, shape.side[i]);
                s1 = Mathf.Max(s1, shape.side[i]);
            }
            // Vertices outside the mouth keep their atlas UVs in the clone.
            var rebased = (Vector2[])shape.uv.Clone();
            foreach (int i in mouth)
            {
                // For example, side bounds of −0.2 to 0.2 put a vertex at side 0.1 on u 0.75.
                // Equal bounds give 0.
                rebased[i] = new Vector2(
                    Mathf.InverseLerp(s0, s1, shape.side[i]),   // across the jaw
                    Mathf.InverseLerp(a0, a1, shape.along[i])); // along it
            }
            shape.uv = rebased;
            // The new material copies the body material's shader and settings, then swaps in the
            // generated texture with a white tint.
            shape.mouthMaterial = new Material(shape.material)
            {
                name = "matSasukeShippudenSnakeMouth",
                mainTexture = MouthTexture(),
                color = Color.white
            };
            // Set only when the shader has this property.
            if (shape.mouthMaterial.HasProperty("_Glossiness"))
            {
                shape.mouthMaterial.SetFloat("_Glossiness", 0.6f);
            }
        }

        // The mouth's inside: pale at the edges and the front, deepening toward the back, with a
        // darker centre line and two seams that carry pale wrinkles toward the front.
        static Texture2D MouthTexture()
        {
            // Rows run along the mouth (the rebased v) and columns across it (u). Mipmaps are on,
            // and Clamp keeps the edges from wrapping.
            var tex = new Texture2D(128, 128, TextureFormat.RGBA32, true) { name = "texSasukeShippudenSnakeMouth", wrapMode = TextureWrapMode.Clamp };
            var pixels = new Color[128 * 128];
            var pale = new Color(0.95f, 0.74f, 0.78f);
            var throat = new Color(0.86f, 0.47f, 0.55f);
            var deep = new Color(0.66f, 0.22f, 0.32f);
            var rear = new Color(0.2f, 0.03f, 0.07f);
            for (int row = 0; row < 128; row++)
            {
                // Pixel centres: row 0 gives a ≈ 0.004 and row 127 gives a ≈ 0.996.
                float a = (row + 0.5f) / 128f;
                for (int col = 0; col < 128; col++)
                {
                    float s = (col + 0.5f) / 128f;
                    // The colour deepens from throat to deep over a 0.1–0.65, then toward rear
                    // over a 0.6–1, so the two blends overlap a little.
                    var c = Color.Lerp(throat, deep, Mathf.SmoothStep(0f, 1f, Mathf.InverseLerp(0.1f, 0.65f, a)));
                    c = Color.Lerp(c, rear, Mathf.SmoothStep(0f, 1f, Mathf.InverseLerp(0.6f, 1f, a)));
                    // fromEdge is the lesser of the distance to the nearer side, scaled by 1.6,
                    // and the distance from the a = 0 end. Below 0.03 the colour is fully pale;
                    // past 0.14 it is fully the depth colour.
                    float fromEdge = Mathf.Min(Mathf.Min(s, 1f - s) * 1.6f, a);
                    c = Color.Lerp(pale, c, Mathf.SmoothStep(0f, 1f, Mathf.InverseLerp(0.03f, 0.14f, fromEdge)));
                    // the centre line, then the two seams
                    float patch = 1f - Mathf.SmoothStep(0f, 1f, Mathf.InverseLerp(0.55f, 0.85f, a));
                    // Darkens by up to 18% within 0.025 of s = 0.5. Column 64 (s ≈ 0.504) is
                    // darkened about 15% where patch is 1.
                    c *= 1f - (0.18f * patch * Mathf.Clamp01(1f - (Mathf.Abs(s - 0.5f) / 0.025f)));
                    // The seams are bands 0.035 either side of s = 0.33 and s = 0.67, darkened by
                    // up to 22% on the next line.
                    float seam = Mathf.Max(Mathf.Clamp01(1f - (Mathf.Abs(s - 0.33f) / 0.035f)), Mathf.Clamp01(1f - (Mathf.Abs(s - 0.67f) / 0.035f)));
                    c *= 1f - (0.22f * patch * seam);
                    // sin(70a) runs about eleven cycles over a, and only its tops above 0.55
                    // become wrinkles. They show only on the seams and where patch is above 0.
                    float wrinkle = Mathf.Clamp01((Mathf.Sin(a * 70f) - 0.55f) / 0.45f) * seam * patch;
                    c = Color.Lerp(c, pale, wrinkle * 0.8f);
                    c.a = 1f;
                    pixels[row * 128 + col] = c;
                }
            }
            tex.SetPixels(pixels);
            // Rebuilds the mipmaps and drops the CPU-side copy, so the pixels can no longer be
            // read or set afterwards.
            tex.Apply(true, true);
            return tex;
        }
    }

    // A path resampled every tenth of a meter of arc length, with a tangent and a smoothed up
    // vector at each point. Samples before the start or past the end extend along the end tangents.
    internal class SnakePath
    {
        /// <summary>
        /// The spacing between stored points, so arc length s maps to index s / step.
        /// </summary>
        public const float step = 0.1f;
        /// <summary>
        /// An empty path gives 0 rather than −0.1.
        /// </summary>
        public float Length => Mathf.Max(0f, (at.Count - 1) * step);

        /// <summary>
        /// curveHints needs at least as many entries as curve, because each point emitted is given
        /// the hint at the curve index being approached.
        /// </summary>
        public void Add(IList<Vector3> curve, IList<Vector3> curveHints)
        {
            if (curve.Count == 0)
            {
                return;
            }
            // The first call seeds the path with the curve's start; later calls continue from the
            // last stored point.
            int first = at.Count;
            if (at.Count == 0)
            {
                at.Add(curve[0]);
                hints.Add(curveHints[0]);
            }
            // left is the distance covered since the last stored point; it restarts at 0 on each
            // call.
            float left = 0f;
            Vector3 from = at[at.Count - 1];
            for (int i = 0; i < curve.Count; i++)
            {
                Vector3 to = curve[i];
                float span = Vector3.Distance(from, to);
                // Places a point at step − left along the chord, then continues from it. For
                // example, a chord from 0 to 0.25 with left 0 gets points at 0.1 and 0.2 and
                // leaves left at 0.05 for the next chord. Zero-length chords add nothing.
                while (left + span >= step && span > 0f)
                {
                    float t = (step - left) / span;
                    from = Vector3.Lerp(from, to, t);
                    span = Vector3.Distance(from, to);
                    left = 0f;
                    at.Add(from);
                    hints.Add(curveHints[i]); // the hint of the curve point being approached
                }
                left += span;
                from = to;
            }
            // Frames are recomputed from KinkWindow points before the join, so points that had no
            // later neighbour get tangents and smoothing that take the new points into account.
            Frames(Mathf.Max(0, first - KinkWindow));
        }

        // Drops the path past arc length s, keeping at least two points.
        public void CutAfter(float s)
        {
            // Keeps the points up to the one at or below s, never fewer than two; s = 0.35 keeps
            // four, at 0, 0.1, 0.2 and 0.3.
            int keep = Mathf.Clamp(Mathf.FloorToInt(s / step) + 1, 2, at.Count);
            at.RemoveRange(keep, at.Count - keep);
            hints.RemoveRange(keep, hints.Count - keep);
            // Guarded so that frame lists already no longer than keep are left as they are.
            ahead.RemoveRange(Mathf.Min(keep, ahead.Count), Mathf.Max(0, ahead.Count - keep));
            back.RemoveRange(Mathf.Min(keep, back.Count), Mathf.Max(0, back.Count - keep));
        }

        // Per point from `from` on: the tangent (ahead) and an up vector (back), the hint projected
        // off the tangent, falling back to the previous point's where the hint runs along it, then
        // averaged over its neighbours.
        void Frames(int from)
        {
            int n = at.Count;
            // New points start with placeholder frames, which the loops below overwrite from
            // `from` on.
            while (ahead.Count < n)
            {
                ahead.Add(Vector3.forward);
                back.Add(Vector3.up);
            }
            for (int i = from; i < n; i++)
            {
                // A central difference, one-sided at the ends; a repeated point reuses the
                // previous tangent.
                Vector3 way = at[Mathf.Min(i + 1, n - 1)] - at[Mathf.Max(i - 1, 0)];
                ahead[i] = way.sqrMagnitude > 0.000001f ? way.normalized : (i > 0 ? ahead[i - 1] : Vector3.forward);
            }
            var hinge = new Vector3[n];
            for (int i = from; i < n; i++)
            {
                Vector3 turn = Vector3.ProjectOnPlane(hints[i], ahead[i]);
                // Squared length below 0.04 means a unit hint lies within about 11.5° of the
                // tangent (sine under 0.2). For i above `from`, back[i - 1] already holds the raw
                // value set in this loop.
                if (turn.sqrMagnitude < 0.04f)
                {
                    turn = Vector3.ProjectOnPlane(i > 0 ? back[i - 1] : Vector3.up, ahead[i]);
                }
                hinge[i] = turn.normalized;
                back[i] = hinge[i];
            }
            // an average over eleven neighbours smooths the up vectors
            for (int i = from; i < n; i++)
            {
                var turn = Vector3.zero;
                for (int k = -5; k <= 5; k++)
                {
                    // Neighbours are clamped to [from, n − 1] because hinge is only filled from
                    // `from`; near the ends the edge value repeats.
                    int j = Mathf.Clamp(i + k, from, n - 1);
                    turn += hinge[j];
                }
                var turned = Vector3.ProjectOnPlane(turn, ahead[i]);
                // The average is projected off this point's tangent again. If it cancels, the
                // unsmoothed up is kept.
                back[i] = turned.sqrMagnitude > 0.0001f ? turned.normalized : hinge[i];
            }
        }

        /// <summary>
        /// Needs a path with at least one point and its frames. Between points, position, tangent
        /// and up are blended linearly and not renormalized; s = 0.37, for example, blends points 3
        /// and 4 at t = 0.7.
        /// </summary>
        public void Sample(float s, out Vector3 point, out Vector3 way, out Vector3 up)
        {
            int last = at.Count - 1;
            // Before the start, the point walks backward along the first tangent: s = −0.2 lies
            // 0.2 behind the first point.
            if (s <= 0f)
            {
                way = ahead[0];
                up = back[0];
                point = at[0] + way * s;
                return;
            }
            float index = s / step;
            // At or past the last point, the point extends along the last tangent by the
            // overshoot.
            if (index >= last)
            {
                way = ahead[last];
                up = back[last];
                point = at[last] + way * ((index - last) * step);
                return;
            }
            int i = (int)index;
            float t = index - i;
            point = Vector3.LerpUnclamped(at[i], at[i + 1], t);
            way = Vector3.LerpUnclamped(ahead[i], ahead[i + 1], t);
            up = Vector3.LerpUnclamped(back[i], back[i + 1], t);
        }

        public Vector3 Point(float s)
        {
            Sample(s, out Vector3 p, out _, out _);
            return p;
        }

        // The arc length of the path point nearest the given point, searching from arc length `from` on.
        public float Nearest(Vector3 point, float from)
        {
            // Starts at the point at or below `from`, clamped into the path, and scans every later
            // point. Ties keep the earlier point, and the result is always a multiple of step.
            int i = Mathf.Clamp(Mathf.FloorToInt(from / step), 0, at.Count - 1);
            float best = float.MaxValue;
            for (int j = i; j < at.Count; j++)
            {
                float d = (at[j] - point).sqrMagnitude;
                if (d < best)
                {
                    best = d;
                    i = j;
                }
            }
            return i * step;
        }

        readonly List<Vector3> at = new List<Vector3>();
        readonly List<Vector3> hints = new List<Vector3>();
        readonly List<Vector3> ahead = new List<Vector3>();
        readonly List<Vector3> back = new List<Vector3>();

        /// <summary>
        /// Six points is one more than the smoothing's reach of five on either side.
        /// </summary>
        const int KinkWindow = 6;

        // Catmull-Rom between the points, `between` subdivisions each.
        public static void Smooth(IList<Vector3> points, IList<Vector3> pointHints, int between, List<Vector3> curve, List<Vector3> curveHints)
        {
            int n = points.Count;
            for (int i = 0; i < n - 1; i++)
            {
                Vector3 p0 = points[Mathf.Max(i - 1, 0)];
                Vector3 p1 = points[i];
                Vector3 p2 = points[i + 1];
                Vector3 p3 = points[Mathf.Min(i + 2, n - 1)];
                for (int k = 0; k < between; k++)
                {
                    float t = (float)k / between;
                    float t2 = t * t, t3 = t2 * t;
                    curve.Add(0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 + (3f * p1 - p0 - 3f * p2 + p3) * t3));
                    // Hints are blended linearly across each segment, not along the spline.
                    curveHints.Add(Vector3.Lerp(pointHints[i], pointHints[i + 1], t));
                }
            }
            curve.Add(points[n - 1]);
            curveHints.Add(pointHints[n - 1]);
        }
    }
}
