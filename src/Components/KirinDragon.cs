using System.Collections.Generic;
using UnityEngine;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Components
{
    /// <summary>
    /// Sasuke's summoned kirin, drawn as one continuous glowing stroke: a
    /// thick head, a long tapering body and braided strands, spiralling down
    /// from the sky to the ground.
    ///
    /// The strike time comes from the effect's genericFloat. The head first
    /// forms, then flies along the path with the body filling in behind it.
    /// At the strike the head flashes out and the streak fades.
    /// </summary>
    public class KirinDragon : MonoBehaviour
    {
        /// <summary>
        /// Multiplies radius to get the default sky height: with the default radius 9 the spiral
        /// starts about 9.9 m above the strike point.
        /// </summary>
        public const float cloudHeight = 1.1f;

        const int bodyPoints = 36;
        const int spikeEvery = 3;       // a spike every 3rd segment = sparser
        const int arcCount = 5;         // lightning arcing out along its path

        /// <summary>
        /// Fraction of strikeTime spent forming the head in place; with strikeTime 1 s the head
        /// glows up over 0.3 s and flies for the remaining 0.7 s.
        /// </summary>
        const float formShare = 0.3f;
        /// <summary>
        /// Seconds after the strike for the tail to catch up to the head.
        /// </summary>
        const float pourTime = 0.35f;
        /// <summary>
        /// Seconds the stroke takes to fade after pourTime; the lines are then hidden and Update
        /// stops.
        /// </summary>
        const float fadeTime = 0.2f;
        const float burstTime = 0.12f;
        /// <summary>
        /// How much of the path the body spans behind the head, as a fraction of t in 0..1.
        /// </summary>
        const float bodyLength = 0.85f;

        const float spiralTurns = 3f / 5f;
        const float spiralRadius = 0.9f;
        const float neckBehind = 0.45f;

        /// <summary>
        /// Head sizes, widths and jitter lengths below are fractions of radius, so the whole
        /// drawing scales with the effect.
        /// </summary>
        const float headSize = 0.45f;
        const float neckWidth = 0.11f;
        const float spikeLength = 0.08f;
        const float strandRadius = 0.05f;
        const float strandWidth = 0.018f;
        const float bodyJitter = 0.03f;
        const float arcLength = 0.12f;
        const float eyeWidth = 0.14f;
        const float headJitter = 0.015f;

        /// <summary>
        /// Jitter is re-rolled every 0.04 s rather than every frame, which gives a 25 Hz flicker.
        /// </summary>
        const float reshapeInterval = 0.04f;
        const float lightOut = 0.15f;

        static readonly Color bodyColor = new Color(0.55f, 0.8f, 1f);
        static readonly Color headColor = new Color(0.85f, 0.94f, 1f);

        // Head outline (pointed muzzle at +x, neck narrowing to the nape at
        // -1.25) plus its two whisker lines sweeping back along the body.
        static readonly (Vector2[] points, float width)[] headProfile =
        {
            (new[] { new Vector2(-0.45f, 0.25f), new Vector2(-0.15f, 0.3f), new Vector2(0.1f, 0.2f),
                 new Vector2(0.45f, 0.12f), new Vector2(0.62f, 0.05f), new Vector2(0.6f, -0.02f),
                 new Vector2(0.3f, -0.04f), new Vector2(-0.05f, -0.05f), new Vector2(-0.2f, -0.02f) }, 0.11f),
            (new[] { new Vector2(-0.2f, -0.05f), new Vector2(0.12f, -0.28f), new Vector2(0.42f, -0.45f),
                 new Vector2(0.36f, -0.5f), new Vector2(0.05f, -0.36f), new Vector2(-0.3f, -0.16f) }, 0.10f),
            (new[] { new Vector2(0.38f, -0.03f), new Vector2(0.35f, -0.2f) }, 0.06f),
            (new[] { new Vector2(0.3f, -0.38f), new Vector2(0.28f, -0.23f) }, 0.06f),
            (new[] { new Vector2(-0.25f, 0.28f), new Vector2(-0.55f, 0.45f), new Vector2(-0.9f, 0.58f),
                 new Vector2(-1.25f, 0.62f) }, 0.09f),
            (new[] { new Vector2(-0.35f, 0.2f), new Vector2(-0.7f, 0.3f), new Vector2(-1.05f, 0.32f) }, 0.06f),
            (new[] { new Vector2(-0.35f, -0.04f), new Vector2(-0.72f, -0.06f) }, 0.06f),
            (new[] { new Vector2(-0.3f, -0.16f), new Vector2(-0.62f, -0.28f) }, 0.06f),
        };

        static readonly Vector2[] whiskerProfile =
        {
            new Vector2(0.52f, 0f), new Vector2(0.3f, -0.15f), new Vector2(-0.1f, -0.28f),
            new Vector2(-0.6f, -0.3f), new Vector2(-1.2f, -0.22f), new Vector2(-1.7f, -0.3f),
        };

        static readonly Vector2[] eyeProfile =
        {
            new Vector2(0.07f, 0.13f), new Vector2(-0.04f, 0.16f),
        };

        Vector3 ground;
        Vector3 sky;
        float radius;
        float strikeTime;
        float startAngle;
        float age;
        float reshapeTimer;
        bool struck = false;
        /// <summary>
        /// Filled in place every frame and shared by the body lines, the strands, the spikes and
        /// the arcs.
        /// </summary>
        readonly Vector3[] body = new Vector3[bodyPoints];
        /// <summary>
        /// Carries the last up direction between frames so the head outline does not flip sides.
        /// </summary>
        Vector3 headUp = Vector3.up;

        // the vector art: stroke lines built under one visual root
        readonly List<LineRenderer> headLines = new List<LineRenderer>();
        readonly List<Vector2[]> headPoints = new List<Vector2[]>();
        readonly List<float> headWidths = new List<float>();
        readonly List<Vector2[]> headJitters = new List<Vector2[]>();
        readonly Vector3[] bodyJitters = new Vector3[bodyPoints];
        readonly Vector3[][] strandJitters = { new Vector3[bodyPoints], new Vector3[bodyPoints] };
        readonly int[] arcFrom = new int[arcCount];
        readonly Vector3[][] arcOffsets = new Vector3[arcCount][];
        Transform head;
        GameObject lines;
        LineRenderer bodyOuter, bodyCore;
        LineRenderer[] strands;
        LineRenderer[] arcs;
        LineRenderer[] spikes;
        int whisker, eye;
        ParticleSystem[] headParticles;
        Light headLight;
        float headLightIntensity;

        void Start()
        {
            var fx = GetComponent<RoR2.EffectComponent>();
            var data = fx ? fx.effectData : null;
            ground = transform.position;
            // A non-positive or missing scale falls back to a 9 m radius.
            radius = data != null && data.scale > 0f ? data.scale : 9f;
            // A zero start vector counts as unset, so an effect really meant to start at the world
            // origin gets the default sky point instead.
            sky = data != null && data.start != Vector3.zero
                ? data.start : ground + Vector3.up * (cloudHeight * radius);

            // the exact timing arrives through the effect's genericFloat
            strikeTime = data != null && data.genericFloat > 0f ? data.genericFloat : 0.3f;
            startAngle = Random.value * 360f;

            head = transform.Find("Head");
            if (head)
            {
                headParticles = head.GetComponentsInChildren<ParticleSystem>();
                headLight = head.GetComponentInChildren<Light>();
                if (headLight) headLightIntensity = headLight.intensity;
            }
            // With no material there are no lines; the head transform and light still animate, and
            // Draw returns before touching any LineRenderer.
            if (SasukeAssets.kirinMaterial) BuildLines();
            // Reshape must run before the first Draw so the jitter and arc anchors are filled.
            Reshape();
            Draw();
        }

        // ---------- the vector art: stroke lines under one root ----------

        void BuildLines()
        {
            // The root is not parented to this object and the lines use world space, so it is
            // destroyed by hand in OnDestroy.
            lines = new GameObject("KirinDragonLines");
            var bodyWidth = new AnimationCurve(
                new Keyframe(0f, 0.12f),            // a trailing bead
                new Keyframe(0.55f, 0.7f),          // swelling belly
                new Keyframe(1f, 1f));              // neck at the head

            bodyOuter = AddLine("Body", bodyWidth);
            bodyCore = AddLine("BodyCore", bodyWidth);      // the bright core vein
            strands = new[]
            {
                AddLine("Strand", bodyWidth), AddLine("Strand", bodyWidth),    // two braided fire strands
            };
            // Sized to match the loop in DrawBody: with 36 points this gives 12 spikes, at indices
            // 1, 4, ..., 34; the last one is skipped there.
            const int spikeCount = (bodyPoints - 2) / spikeEvery + 1;
            spikes = new LineRenderer[spikeCount];          // one glowing barb per 3 segments
            for (int i = 0; i < spikes.Length; i++)
                spikes[i] = AddLine("Spike", AnimationCurve.Linear(0f, 1f, 1f, 0.2f));
            arcs = new LineRenderer[arcCount];              // lightning arcing out
            for (int i = 0; i < arcCount; i++)
            {
                arcs[i] = AddLine("Arc", AnimationCurve.Linear(0f, 1f, 1f, 0.3f));
                arcOffsets[i] = new Vector3[4];
            }

            foreach (var (points, width) in headProfile)
                AddHeadLine(points, width);
            // The returned indices let DrawHead give the whisker its wriggle and the eye its white
            // colour.
            whisker = AddHeadLine(whiskerProfile, 0.05f);            // the sweeping tail-horn
            eye = AddHeadLine(eyeProfile, eyeWidth);                 // a gleaming eye on each side
        }

        /// <summary>Adds one stroke of the head outline (or a whisker/eye).</summary>
        int AddHeadLine(Vector2[] points, float width)
        {
            // The width stays constant along the line; DrawHead scales it through widthMultiplier.
            var line = AddLine("Head", AnimationCurve.Constant(0f, 1f, 1f));
            line.positionCount = points.Length;
            headLines.Add(line);
            headPoints.Add(points);
            headWidths.Add(width);
            headJitters.Add(new Vector2[points.Length]);
            return headLines.Count - 1;
        }

        LineRenderer AddLine(string name, AnimationCurve width)
        {
            // Each line gets its own GameObject because a GameObject holds only one LineRenderer.
            var line = new GameObject(name).AddComponent<LineRenderer>();
            line.transform.SetParent(lines.transform, false);
            line.sharedMaterial = SasukeAssets.kirinMaterial;
            line.textureMode = LineTextureMode.Stretch;     // even glow along the whole stroke
            line.useWorldSpace = true;
            line.numCapVertices = 2;                        // rounded, dragony ends
            line.numCornerVertices = 2;                     // rounded bends
            line.widthCurve = width;
            line.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            line.receiveShadows = false;
            line.positionCount = 0;
            return line;
        }

        void Update()
        {
            age += Time.deltaTime;
            // The timer can run far below zero on a long frame, but it is reset to a full
            // interval, so only one reshape runs per frame.
            reshapeTimer -= Time.deltaTime;
            if (reshapeTimer <= 0f)
            {
                reshapeTimer = reshapeInterval;
                Reshape();      // roughly 25fps flicker, no per-frame allocation
            }
            Draw();
        }

        void OnDestroy()
        {
            if (lines) Destroy(lines);
        }

        /// <summary>Re-rolls the strokes' wobble and the forks' shape.</summary>
        void Reshape()
        {
            for (int i = 0; i < bodyPoints; i++)
            {
                // Jitter is scaled by radius, so a larger kirin wobbles proportionally, by 3% of
                // radius here.
                bodyJitters[i] = Random.insideUnitSphere * (bodyJitter * radius);
                // fire strands flicker a little less than the outline
                strandJitters[0][i] = Random.insideUnitSphere * (bodyJitter * 0.6f * radius);
                strandJitters[1][i] = Random.insideUnitSphere * (bodyJitter * 0.6f * radius);
            }
            foreach (var jitter in headJitters)
                for (int i = 1; i < jitter.Length; i++)
                    jitter[i] = Random.insideUnitCircle * headJitter;   // the neck end stays still
            for (int k = 0; k < arcCount; k++)
            {
                // The exclusive upper bound keeps anchors between 0 and 31, clear of the last
                // points near the head.
                arcFrom[k] = Random.Range(0, bodyPoints - 4);
                var dir = Random.onUnitSphere;
                float length = Random.Range(0.5f, 1f) * arcLength * radius;
                for (int i = 0; i < 4; i++)
                {
                    // The four points run straight along dir in thirds; only the two middle points
                    // are bent, so both ends stay on the line.
                    arcOffsets[k][i] = dir * (length * i / 3f)
                                       + (i > 0 && i < 3 ? Random.insideUnitSphere * (length * 0.3f) : Vector3.zero);
                }
                // Arcs are null when BuildLines did not run, for example with no material.
                // About 3 of 5 arcs are shown at once.
                if (arcs != null) arcs[k].enabled = Random.value < 3f / 5f;
            }
        }

        void Draw()
        {
            // Example: strikeTime 1 s gives formEnd 0.3; the head is then at full size at 0.3 s.
            float formEnd = strikeTime * formShare;
            // The 0.01 floor prevents a division by zero when strikeTime is very small.
            float luminance = Mathf.Clamp01(age / Mathf.Max(0.01f, formEnd));

            // The head leads to its tip; once it is home the body fills in
            // behind it and the two read as one streak flying along the path.
            float headT = 0f;
            if (age >= strikeTime)
            {
                headT = 1f;
            }
            else if (age > formEnd)
            {
                var u = (age - formEnd) / Mathf.Max(0.01f, strikeTime - formEnd);
                // Squared so the head starts slowly and accelerates toward the ground: halfway
                // through the flight it has covered a quarter of the path.
                headT = u * u;
            }
            float tailT = age < strikeTime
                ? Mathf.Max(0f, headT - bodyLength)
                : Mathf.Lerp(1f - bodyLength, 1f, (age - strikeTime) / pourTime);
            // Stays at 1 until strikeTime + pourTime, then falls to 0 over fadeTime; at 1 s strike
            // that ends at 1.55 s.
            float fade = 1f - Mathf.Clamp01((age - strikeTime - pourTime) / fadeTime);

            var viewer = ViewCamera();

            // The head points the way it is flying and faces the camera.
            var heading = age >= strikeTime ? Tangent(0.97f) : Tangent(headT);
            float headSizeCurrent = headSize * radius * luminance;
            // The head sits ahead of its path point by part of its own size so the neck overlaps
            // the front of the body.
            float flightLag = age >= strikeTime ? 0f : neckBehind * headSizeCurrent;
            var headPos = PathPoint(headT) + heading * flightLag;
            // Passed by ref, so headUp is updated here and then used as the start of the spike
            // orientation in DrawBody.
            var headFacing = ProfileUp(heading, headPos, viewer, ref headUp);

            if (head)
            {
                head.position = headPos;
                head.rotation = Quaternion.LookRotation(heading, headFacing);
            }

            // Runs once: particle emission stops, and particles already emitted finish their
            // lifetimes.
            if (!struck && age >= strikeTime)
            {
                struck = true;
                if (headParticles != null)
                    foreach (var particles in headParticles)
                        particles.Stop(true, ParticleSystemStopBehavior.StopEmitting);
            }
            if (headLight)
                headLight.intensity = headLightIntensity * luminance
                                      * (struck ? Mathf.Clamp01(1f - (age - strikeTime) / lightOut) : 1f);

            // This return also skips the fade-out disable, so without lines the component keeps
            // updating.
            if (!lines) return;      // nothing to draw the stroke with
            if (fade <= 0f)
            {
                lines.SetActive(false);
                // Disabling stops Update; the GameObject and the line root remain until the effect
                // itself is destroyed.
                enabled = false;
                return;
            }

            // After the strike the head swells and fades out while the
            // body runs home and fades.
            float flash = struck
                ? Mathf.Clamp01((age - strikeTime) / burstTime)
                : 0f;

            // At full flash the head is 2.5 times its size and fully transparent, reached 0.12 s
            // after the strike.
            DrawHead(headPos, heading, headFacing, headSizeCurrent * (1f + 1.5f * flash), 1f - flash);
            DrawBody(tailT, headT, fade, viewer);
        }

        // ---------- the stroke ----------

        /// <summary>
        /// The head outline, laid out along the heading and the given up
        /// direction. All of its lines share one profile; the whisker line
        /// wriggles by itself.
        /// </summary>
        void DrawHead(Vector3 at, Vector3 forward, Vector3 up, float size, float alpha)
        {
            for (int l = 0; l < headLines.Count; l++)
            {
                var line = headLines[l];
                // Lines are hidden while the head is still tiny at the very start of forming.
                line.enabled = alpha > 0f && size > 0.01f;
                if (!line.enabled) continue;
                var points = headPoints[l];
                var jitters = headJitters[l];
                for (int i = 0; i < points.Length; i++)
                {
                    var p = points[i] + jitters[i];
                    if (l == whisker && i > 0)
                        p.y += 0.08f * Mathf.Sin(age * 18f + i * 1.3f) * i / (points.Length - 1f);
                    // Profile x runs along the heading and y along the screen-facing up direction,
                    // both scaled by the current size.
                    line.SetPosition(i, at + (forward * p.x + up * p.y) * size);
                }
                line.widthMultiplier = headWidths[l] * size;
                var color = l == eye ? Color.white : headColor;
                color.a = alpha;
                line.startColor = line.endColor = color;
            }
        }

        void DrawBody(float tailT, float headT, float fade, Transform viewer)
        {
            // Below this span the points would collapse onto one spot, so everything is cleared
            // instead.
            bool draw = headT - tailT > 0.005f;
            bodyOuter.positionCount = bodyCore.positionCount = draw ? bodyPoints : 0;
            foreach (var strand in strands) strand.positionCount = draw ? bodyPoints : 0;
            if (!draw)
            {
                foreach (var arc in arcs) arc.positionCount = 0;    // cleared when it flies off
                foreach (var spike in spikes) spike.positionCount = 0;
                return;
            }

            for (int i = 0; i < bodyPoints; i++)
            {
                float u = i / (float)(bodyPoints - 1);
                body[i] = PathPoint(Mathf.Lerp(tailT, headT, u))
                          + bodyJitters[i] * Mathf.Lerp(1f, 0.25f, u);   // steadier near the head
            }
            bodyOuter.SetPositions(body);
            bodyCore.SetPositions(body);
            // Body width tracks fade but not luminance, so the body is at full width as soon as it
            // appears.
            float width = neckWidth * radius * fade;      // metres
            bodyOuter.widthMultiplier = width;
            bodyCore.widthMultiplier = width * 0.4f;      // the bright vein inside its glow

            bodyOuter.startColor = bodyOuter.endColor = new Color(bodyColor.r, bodyColor.g, bodyColor.b, fade);
            bodyCore.startColor = bodyCore.endColor = new Color(1f, 1f, 1f, fade);

            // two braided strands wind round the body, offset by half a turn
            for (int s = 0; s < strands.Length; s++)
            {
                var strand = strands[s];
                for (int i = 0; i < bodyPoints; i++)
                {
                    Frame(BodyTangent(i), out var side, out var sideUp);
                    // The s * PI term keeps the two strands on opposite sides of the body.
                    float wind = i * 0.55f + age * 14f + s * Mathf.PI;
                    var around = (side * Mathf.Cos(wind) + sideUp * Mathf.Sin(wind)) * (strandRadius * radius);
                    strand.SetPosition(i, body[i] + around + strandJitters[s][i]);
                }
                strand.widthMultiplier = strandWidth * radius * fade;
                strand.startColor = strand.endColor = new Color(bodyColor.r, bodyColor.g, bodyColor.b, fade);
            }

            // glowing spines forking off every third segment (pointing backward),
            // oriented the same way as the head outline
            var profile = headUp;
            for (int k = 0; k < spikes.Length; k++)
            {
                var spike = spikes[k];
                int i = 1 + k * spikeEvery;                     // never the neck-end
                // This skips the last spike, which would fall on index 34, next to the head.
                if (i >= bodyPoints - 2) { spike.positionCount = 0; continue; }

                var forward = BodyTangent(i);
                var outward = ProfileUp(forward, body[i], viewer, ref profile);
                float along = i / (float)(bodyPoints - 1);      // growing toward the head
                // Spikes start at the edge of the tapered body so they grow out of its outline
                // rather than its centre.
                float start = width * Mathf.Lerp(0.12f, 1f, along) * 0.35f;
                float length = spikeLength * radius * Mathf.Lerp(0.3f, 1f, along) * fade;
                spike.positionCount = 2;
                spike.SetPosition(0, body[i] + outward * start);
                spike.SetPosition(1, body[i] + outward * (start + length) - forward * (length * 0.6f));
                spike.widthMultiplier = strandWidth * 1.3f * radius * fade;
                spike.startColor = spike.endColor = new Color(headColor.r, headColor.g, headColor.b, fade);
            }

            // brief lightning arcing out from the body, then gone
            for (int k = 0; k < arcs.Length; k++)
            {
                var arc = arcs[k];
                arc.positionCount = 4;
                // Arcs follow the body because their anchors are body indices, not fixed world
                // points.
                var anchor = body[arcFrom[k]];
                for (int i = 0; i < 4; i++)
                    arc.SetPosition(i, anchor + arcOffsets[k][i]);
                arc.widthMultiplier = strandWidth * 0.8f * radius * fade;
                arc.startColor = arc.endColor = new Color(headColor.r, headColor.g, headColor.b, fade);
            }
        }

        // ---------- frames ----------

        /// <summary>
        /// The draw direction of a body point: along the stroke, so the
        /// stroke's width taper already says where it begins and where it
        /// ends — the tail needs no cap of its own.
        /// </summary>
        Vector3 BodyTangent(int i)
        {
            // A central difference; at the ends it falls back to a one-sided step.
            var step = body[Mathf.Min(i + 1, bodyPoints - 1)] - body[Mathf.Max(i - 1, 0)];
            // Coincident points give a zero step; straight down is used in that case.
            return step.sqrMagnitude > 1e-6f ? step.normalized : Vector3.down;
        }

        /// <summary>The sky-to-ground path, wound as a narrowing spiral.</summary>
        Vector3 PathPoint(float t)
        {
            t = Mathf.Clamp01(t);

            // the drawing moves the way you draw it: a wide loop, then in
            float wrap = spiralRadius * radius * Mathf.Pow(1f - t, 0.7f);
            // Covers 0.6 of a turn, or 216 degrees, over the whole descent from a random start
            // angle.
            float angle = (startAngle + 360f * spiralTurns * t) * Mathf.Deg2Rad;

            return new Vector3(
                ground.x + Mathf.Cos(angle) * wrap,
                Mathf.Lerp(sky.y, ground.y, t),
                ground.z + Mathf.Sin(angle) * wrap);
        }

        /// <summary>Direction of travel at t.</summary>
        Vector3 Tangent(float t)
        {
            // the head keeps flying straight ahead through the breath
            var step = t < 0.98f
                ? PathPoint(t + 0.02f) - PathPoint(t)
                : PathPoint(t) - PathPoint(t - 0.02f);
            return step.sqrMagnitude > 1e-6f ? step.normalized : Vector3.down;
        }

        /// <summary>
        /// An outline's up direction: perpendicular to both the direction of
        /// travel and the direction to the camera, so the outline lies in the
        /// screen plane. Looking straight along the line it falls back to a
        /// fixed frame. The result is kept on the same side as the previous
        /// one so neighbouring stations don't flip.
        /// </summary>
        static Vector3 ProfileUp(Vector3 forward, Vector3 at, Transform viewer, ref Vector3 previous)
        {
            // With no camera the vector is zero and the fixed Frame fallback is used.
            var toCamera = viewer ? viewer.position - at : Vector3.zero;
            var onScreen = toCamera - forward * Vector3.Dot(toCamera, forward);
            Vector3 up;
            if (onScreen.sqrMagnitude > 1e-4f)
            {
                up = Vector3.Cross(onScreen.normalized, forward).normalized;
            }
            else
            {
                Frame(forward, out _, out up);
            }
            if (Vector3.Dot(up, previous) < 0f) up = -up;   // no pole jump between stations
            previous = up;
            return up;
        }

        static void Frame(Vector3 forward, out Vector3 side, out Vector3 up)
        {
            side = Vector3.Cross(forward, Vector3.up);
            // When forward is nearly vertical, its cross product with up vanishes, so right is
            // used instead.
            if (side.sqrMagnitude < 0.01f) side = Vector3.Cross(forward, Vector3.right);
            side.Normalize();
            up = Vector3.Cross(side, forward).normalized;
        }

        /// <summary>The local player's camera, falling back to Camera.main.</summary>
        static Transform ViewCamera()
        {
            // The first rig that is not a cutscene wins; this assumes a single local viewer.
            foreach (var rig in RoR2.CameraRigController.readOnlyInstancesList)
                if (rig && rig.sceneCam && !rig.isCutscene) return rig.sceneCam.transform;
            return Camera.main ? Camera.main.transform : null;
        }
    }
}
