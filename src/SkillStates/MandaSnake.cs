/*
 * Animates a summoned snake as one dynamic mesh that is bent along a SnakePath every frame. Coil
 * builds the mesh and a path that rises out of the ground through a hole, winds two turns around
 * the caster's feet and ends in a raised neck. HeadAlong turns elapsed time into a distance along
 * that path. Charge is called by the skill or by the fallbacks in FixedUpdate; it cuts the path at
 * the head and appends a route to a bite point, then Slam fires the blast and the head burrows
 * along a final dive until the tail is gone. LateUpdate places every vertex by sampling the path
 * back from the head, and a static map tracks one snake per owner.
 */
using BepInEx.Configuration;
using EntityStates;
using R2API;
using RoR2;
using SasukeShippudenMod.Survivors.SasukeShippuden.Components;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.SkillStates
{
    // Shows the same sampled body while it is being summoned and while it charges.
    // The coil, head, jaw, and path normals all come from the same centerline, so
    // the head cannot skip away from the body between stages.
    public class MandaSnake : MonoBehaviour
    {
        /// <summary>
        /// Seconds between dust puffs at the entry point while the body burrows.
        /// </summary>
        private const float dustInterval = 0.14f;

        /// <summary>
        /// The whole route the body travels: the rising line and the coil first, then the charge
        /// route appended after the cut at the head.
        /// </summary>
        private readonly SnakePath path = new SnakePath();
        private RoR2.CharacterBody owner;
        /// <summary>
        /// Only an authority snake builds the crush hitbox and fires either attack; movement,
        /// effects and sounds run on every copy.
        /// </summary>
        private bool authority;
        private SnakeShape shape;
        private float scale;
        private float girth;
        private float headLength;
        /// <summary>
        /// length is the path length from the tail to the mouth, head included; thickness sets ring
        /// stacking and how far routes sit above the ground.
        /// </summary>
        private float length;
        private float thickness;

        // Cast frame, taken when the snake is summoned.
        private Vector3 feet, aimFrom, facing, right, hole;
        /// <summary>
        /// wrapFrom, coilAt and wrapTo are path distances: where the head starts, where the climb
        /// reaches the top of the coil, and the path end at the raised mouth.
        /// </summary>
        private float wrapFrom = 0f;
        private float coilAt;
        private float wrapTo;
        /// <summary>
        /// chargeFrom is the head's distance when Charge ran; slamAt and entryAt are the distances
        /// of the bite and of the point where the body goes back into the ground.
        /// </summary>
        private float chargeFrom;
        private float slamAt;
        private float entryAt;
        private Vector3 slamPoint;
        private Vector3 entryPoint;
        private bool slamOnGround;
        private float age = 0f;
        private float holeAt = 0f;
        private float nextDust = 0f;

        private Mesh mesh;
        private Vector3[] vertices;
        private Vector3[] normals;
        private OverlapAttack crush;
        private Transform crushBox;
        /// <summary>
        /// Timers in seconds that read -1 while inactive; at most one of charging and burrowing is
        /// non-negative, and that selects the phase in HeadAlong, Jaw and FixedUpdate.
        /// </summary>
        private float charging = -1f;
        private float burrowing = -1f;
        private float fallbackAt = -1f;
        private Vector3 fallbackWay;

        // One snake per owner.
        private static readonly Dictionary<GameObject, MandaSnake> byOwner =
            new Dictionary<GameObject, MandaSnake>();

        public static MandaSnake Of(GameObject owner)
        {
            // Unity's overloaded bool test makes a destroyed snake still in the map count as
            // absent, so callers get null rather than a dead component.
            return owner && byOwner.TryGetValue(owner, out MandaSnake snake) && snake ? snake : null;
        }

        public static MandaSnake Coil(CharacterBody owner, Vector3 facing, bool authority)
        {
            SnakeShape shape = SnakeShape.Get();
            if (!owner || shape == null) return null;

            // Facing is flattened so the coil lies level; a near-vertical direction leaves almost
            // nothing after flattening and falls back to world forward.
            facing.y = 0f;
            if (facing.sqrMagnitude < 0.01f) facing = Vector3.forward;

            GameObject go = new GameObject("SasukeShippudenSummonedSnake");
            MandaSnake s = go.AddComponent<MandaSnake>();
            s.owner = owner;
            s.authority = authority;
            s.shape = shape;
            s.scale = 1.5f;
            s.girth = 1.25f;
            // The head scales uniformly by scale*girth, the body only by scale along its length.
            // Example: neck 2 and length 10 shape units give headLength 2*1.5*1.25=3.75 and length
            // 8*1.5+3.75=15.75.
            s.headLength = shape.neck * s.scale * s.girth; // The path starts at the collar.
            s.length = (shape.length - shape.neck) * s.scale + s.headLength;
            s.thickness = shape.thickness * s.scale * s.girth;
            s.feet = owner.footPosition;
            s.aimFrom = owner.aimOrigin;
            s.facing = facing.normalized;
            // right completes a level frame with facing; Local uses it to place points relative to
            // the feet.
            s.right = Vector3.Cross(Vector3.up, s.facing);
            s.BuildMesh();

            // WindRound reads feet, facing, right, length and thickness, so it must follow their
            // assignment; it also sets hole, which the effects below use.
            s.WindRound();

            // Replaces any earlier entry for this owner; the older snake keeps running, and its
            // OnDestroy leaves the new entry alone.
            byOwner[owner.gameObject] = s;
            if (SasukeAssets.summonSmokeEffect)
            {
                EffectManager.SpawnEffect(
                    SasukeAssets.summonSmokeEffect,
                    new EffectData { origin = s.feet, scale = 1.2f },
                    false);
                EffectManager.SpawnEffect(
                    SasukeAssets.summonSmokeEffect,
                    new EffectData { origin = s.hole, scale = 2.2f },
                    false);
            }
            s.Dust(s.hole, 2f);
            return s;
        }

        private void BuildMesh()
        {
            // Vertex count and topology come from the shape once; LateUpdate only rewrites
            // positions and normals in these arrays.
            int n = shape.along.Length;
            vertices = new Vector3[n];
            normals = new Vector3[n];
            mesh = new Mesh { name = "SasukeShippudenSummonedSnake" };
            mesh.MarkDynamic();
            mesh.vertices = vertices;
            mesh.normals = normals;
            mesh.uv = shape.uv;
            // A second submesh and material are added only when the shape has both a mouth
            // material and mouth triangles.
            bool hasMouth = shape.mouthMaterial && shape.mouthTriangles.Length > 0;
            mesh.subMeshCount = hasMouth ? 2 : 1;
            mesh.SetTriangles(shape.triangles, 0);
            if (hasMouth) mesh.SetTriangles(shape.mouthTriangles, 1);
            gameObject.AddComponent<MeshFilter>().sharedMesh = mesh;
            MeshRenderer r = gameObject.AddComponent<MeshRenderer>();
            r.sharedMaterials = hasMouth
                ? new[] { shape.material, shape.mouthMaterial }
                : new[] { shape.material };
            r.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
        }

        private Vector3 Local(float x, float y, float z)
        {
            // Maps a sideways, up and forward offset in the cast frame to a world position around
            // the feet.
            return feet + right * x + Vector3.up * y + facing * z;
        }

        // The complete ring/spiral/neck path.
        private void WindRound()
        {
            float core = 1.6f;
            float bodyWidth = shape.width * scale * girth;
            float bodyRise = thickness * 0.5f;
            float nextRise = bodyRise + thickness;
            float tailHeight = thickness * 0.32f;
            // The outer spiral starts wider than the coil, so the tail enters outside the ring it
            // wraps around.
            float entryWidth = core + bodyWidth * 0.85f;

            List<Vector3> points = new List<Vector3>();
            List<Vector3> pointHints = new List<Vector3>();
            void Neck(float right, float height, float forward, Vector3 hint)
            {
                points.Add(Local(right, height, forward));
                pointHints.Add(hint.normalized);
            }

            // First turn, running from the outer end inward: above 720° the point sits at
            // entryWidth and tailHeight, and from 720° to 630° it blends into the core radius at
            // bodyRise. Example: at 675° InverseLerp gives 0.5, SmoothStep keeps 0.5, so radius
            // and height are halfway.
            for (float deg = 990f; deg > 630f; deg -= 15f)
            {
                float win = Mathf.SmoothStep(0f, 1f,
                    Mathf.InverseLerp(720f, 630f, deg));
                Ring(points, pointHints, deg,
                    Mathf.Lerp(entryWidth, core, win),
                    Mathf.Lerp(tailHeight, bodyRise, win));
            }
            // Second turn at core radius climbs one thickness from bodyRise to nextRise so it
            // rests on the first; 270° lands at (0, nextRise, -core), directly behind the feet,
            // where the neck points begin.
            for (float deg = 630f; deg >= 270f; deg -= 15f)
            {
                Ring(points, pointHints, deg, core,
                    Mathf.Lerp(bodyRise, nextRise,
                        Mathf.InverseLerp(630f, 270f, deg)));
            }

            // One line from the coil up through the neck to the mouth.
            float neckHeight = nextRise + 1.9f;
            // The neck leans back and up, then arches forward to end 1.9 units ahead of the feet;
            // the hints turn the body's up direction with the arch.
            Neck(-0.55f, nextRise + 0.35f, -core, Vector3.up - facing * 0.5f);
            Neck(-0.70f, nextRise + 1.00f, -core * 1.05f, -facing);
            Neck(-0.45f, neckHeight - 0.20f, -core * 0.95f, Vector3.up * 0.6f - facing);
            Neck(-0.15f, neckHeight + 0.10f, -core * 0.55f, Vector3.up);
            Neck(0f, neckHeight + 0.05f, 0.1f, Vector3.up);
            Neck(0f, neckHeight - 0.10f, 1f, Vector3.up);
            Neck(0f, neckHeight - 0.25f, 1.9f, Vector3.up);

            List<Vector3> coilPoints = new List<Vector3>();
            List<Vector3> coilHints = new List<Vector3>();
            SnakePath.Smooth(points, pointHints, 6, coilPoints, coilHints);
            SnakePath coil = new SnakePath();
            coil.Add(coilPoints, coilHints);

            // Measured back from the mouth; the body emerges from the hole there.
            float back = Mathf.Max(0f, coil.Length - length);
            coil.Sample(back, out hole, out Vector3 mouth, out Vector3 _);
            // The second output of Sample is the tangent at the hole; flattened, it gives the
            // heading there, or facing when it is near vertical.
            Vector3 away = Vector3.ProjectOnPlane(mouth, Vector3.up);
            away = away.sqrMagnitude > 0.001f ? away.normalized : facing;
            // emergence lies length+2 units back from the hole on a line dropping 40° below
            // horizontal, so the whole body can start hidden underground and rise out through the
            // hole.
            Vector3 emergence = hole - (away * Mathf.Cos(40f * Mathf.Deg2Rad)
                + Vector3.up * Mathf.Sin(40f * Mathf.Deg2Rad)) * (length + 2f);

            List<Vector3> extendedPoints = new List<Vector3>();
            List<Vector3> extendedHints = new List<Vector3>();
            // 21 straight points up to the hole, then the coil resampled every 0.1 units from the
            // hole to the mouth end.
            for (int k = 0; k <= 20; k++)
            {
                extendedPoints.Add(Vector3.Lerp(emergence, hole, k / 20f));
                extendedHints.Add(Vector3.up);
            }
            for (float along = back; along <= coil.Length; along += 0.1f)
            {
                coil.Sample(along,
                    out Vector3 p,
                    out Vector3 _,
                    out Vector3 h);
                extendedPoints.Add(p);
                extendedHints.Add(h);
            }
            path.Add(extendedPoints, extendedHints);

            // holeAt is the hole's distance on the new path, and the head starts 0.3 units below
            // it. coilAt and wrapTo are kept at least 1 unit past their predecessors, so no span
            // in HeadAlong is zero.
            holeAt = path.Nearest(hole, 0f);
            wrapFrom = holeAt - 0.3f;
            coilAt = Mathf.Max(wrapFrom + 1f,
                path.Nearest(Local(0f, nextRise, -core), holeAt));
            wrapTo = Mathf.Max(coilAt + 1f, path.Length);
        }

        private void Ring(List<Vector3> points, List<Vector3> pointHints, float degrees,
            float radius, float height)
        {
            // Angles above 360° wrap through cos and sin, so 990° points the same way as 270°.
            float rad = degrees * Mathf.Deg2Rad;
            points.Add(Local(Mathf.Cos(rad) * radius, height,
                Mathf.Sin(rad) * radius));
            pointHints.Add(Vector3.up);
        }

        // Fallback used when the animation did not raise the release event.
        public void ChargeUnlessReleased(Vector3 way)
        {
            // If Charge has not run within 0.15 s, FixedUpdate calls it with this direction; once
            // charging begins, that check is never reached.
            fallbackAt = age + 0.15f;
            fallbackWay = way;
        }

        // The skill locks the cast direction first.
        public void Charge(Vector3 way)
        {
            // Only one charge per snake; later calls during the charge or the burrow do nothing.
            if (charging >= 0f || burrowing >= 0f) return;
            Vector3 aim = way.sqrMagnitude > 0.01f ? way.normalized : facing;
            Vector3 flat = Vector3.ProjectOnPlane(aim, Vector3.up);
            flat = flat.sqrMagnitude > 0.01f ? flat.normalized : facing;

            // charging is still -1 here, so HeadAlong uses the summon timing and the new route
            // starts exactly where the head is now.
            chargeFrom = HeadAlong();
            charging = 0f;
            // Replace the rest of the path at the charge handoff.
            path.CutAfter(chargeFrom);
            path.Sample(chargeFrom, out Vector3 p, out Vector3 h0, out Vector3 _);

            float low = thickness * 0.5f;
            // The second point continues 1.5 units along the current tangent, so the turn toward
            // the target starts smoothly.
            List<Vector3> charge = new List<Vector3> { p, p + h0 * 1.5f };

            // InTheAir picks the branch and returns bite either way; only the air branch uses
            // bite.
            slamOnGround = !InTheAir(aim, low, out Vector3 bite);
            if (slamOnGround)
            {
                aim = flat;
                Vector3 ground = Ground(feet + aim * 4.5f);
                charge.Add(ground + Vector3.up * low);
                // A flat wriggle along the ground.
                Vector3 out_ = Vector3.Cross(Vector3.up, aim);
                // Marches forward in 1.25-unit steps up to 22 units, stopping before a step that
                // rises more than 2.5 or whose sphere cast hits a surface with normal.y under 0.5.
                // && binds tighter than ||, so the cast runs only when the step moved.
                for (float across = 1.25f; across <= 22f; across += 1.25f)
                {
                    Vector3 next = Ground(feet + aim * (4.5f + across));
                    if (next.y - ground.y > 2.5f || (next - ground).sqrMagnitude > 0.01f
                        && Physics.SphereCast(ground + Vector3.up * 1.5f, 0.8f,
                            (next - ground).normalized, out RaycastHit fold,
                            (next - ground).magnitude, LayerIndex.world.mask,
                            QueryTriggerInteraction.Ignore) && fold.normal.y < 0.5f) break;
                    // Sideways wriggle with a 6-unit period and 0.9 amplitude, faded in over the
                    // first 3 units and out over the last 3. Example: across 2.5 gives
                    // sin(150°)=0.5, times 0.9 times 2.5/3, about 0.375 units.
                    float wriggle = Mathf.Sin(across / 6f * Mathf.PI * 2f) * 0.9f
                        * Mathf.Clamp01(across / 3f) * Mathf.Clamp01((22f - across) / 3f);
                    charge.Add(next + Vector3.up * low + out_ * wriggle);
                    ground = next;
                }
                // Finish with an arc clear of the head, then land with the bite.
                charge.Add(ground + aim * 1.4f + Vector3.up * 2.4f);
                charge.Add(ground + aim * 2.6f + Vector3.up * 3f);
                slamPoint = Ground(ground + aim * 3.6f);
                entryPoint = slamPoint;
                charge.Add(slamPoint + Vector3.up * low);
                charge.Add(slamPoint + aim * 0.6f - Vector3.up * 1.2f);
            }
            else
            {
                // Jump to the bite point and continue through it.
                Vector3 from = charge[1];
                // A straight climb from charge[1] to the bite. rise falls back to aim when the
                // bite is within 0.5 units, and out_ falls back to right when rise is near
                // vertical.
                Vector3 toBite = bite - from;
                float climb = toBite.magnitude;
                Vector3 rise = climb > 0.5f ? toBite / climb : aim;
                Vector3 out_ = Vector3.Cross(Vector3.up, rise);
                out_ = out_.sqrMagnitude > 0.01f ? out_.normalized : right;
                // The wriggle stops 0.6 units short of the bite so the head meets it head-on.
                for (float across = 1.25f; across < climb - 0.6f; across += 1.25f)
                {
                    float wriggle = Mathf.Sin(across / 6f * Mathf.PI * 2f) * 0.9f
                        * Mathf.Clamp01(across / 3f) * Mathf.Clamp01((climb - across) / 3f);
                    charge.Add(from + rise * across + out_ * wriggle);
                }
                slamPoint = bite;
                charge.Add(bite);
                // After the bite the route lifts clear, then falls to ground 6 units ahead; if the
                // downward ray finds nothing within 120 units, the entry sits 40 units below.
                Vector3 clear = bite + rise * 1.5f + flat * 1.5f + Vector3.up * 1.2f;
                charge.Add(clear);
                Vector3 exit = bite + flat * 6f;
                entryPoint = Physics.Raycast(exit + Vector3.up * 2f, Vector3.down,
                    out RaycastHit fall, 120f, LayerIndex.world.mask, QueryTriggerInteraction.Ignore)
                    ? fall.point : exit - Vector3.up * 40f;
                charge.Add(Vector3.Lerp(clear, entryPoint, 0.5f) + flat * 1.2f);
                charge.Add(entryPoint + Vector3.up * low);
                charge.Add(entryPoint + flat * 0.6f - Vector3.up * 1.2f);
            }

            List<Vector3> chargeHints = charge.Select(_ => Vector3.up).ToList();
            List<Vector3> smoothCharge = new List<Vector3>();
            List<Vector3> smoothHints = new List<Vector3>();
            SnakePath.Smooth(charge, chargeHints, 8, smoothCharge, smoothHints);
            // Appends a straight dive of length+2 units, steeply down along flat, so the whole
            // body can sink past the entry point during the burrow.
            Vector3 onto = smoothCharge[smoothCharge.Count - 1];
            Vector3 dir = (flat - Vector3.up * 1.4f).normalized;
            for (int k = 1; k <= 20; k++)
            {
                smoothCharge.Add(onto + dir * ((length + 2f) * k / 20f));
                smoothHints.Add(Vector3.up);
            }
            path.Add(smoothCharge, smoothHints);
            // slamAt is reached at 0.85 s of charging, when FixedUpdate calls Slam; the ground
            // target is lifted by low to match the route point placed there.
            slamAt = path.Nearest((slamOnGround ? slamPoint + Vector3.up * low : slamPoint), chargeFrom + 1f);
            entryAt = slamOnGround ? slamAt : path.Nearest(entryPoint + Vector3.up * low, slamAt);

            Util.PlaySound(SasukeSounds.mandaCharge, gameObject);
            // The crush is built only on authority and while the owner exists; the sound above
            // plays on every copy.
            if (!authority || !owner) return;
            GameObject box = new GameObject("SasukeShippudenSnakeCrush");
            // Parented to the snake, so the hitbox moves with it and is destroyed with it.
            box.transform.SetParent(transform, false);
            box.layer = LayerIndex.projectile.intVal;
            box.transform.localScale = SasukeStaticValues.mandaCrushBox;
            crushBox = box.transform;
            HitBox hit = box.AddComponent<HitBox>();
            HitBoxGroup group = gameObject.AddComponent<HitBoxGroup>();
            group.groupName = "SnakeCrush";
            group.hitBoxes = new[] { hit };
            crush = new OverlapAttack
            {
                attacker = owner.gameObject,
                inflictor = owner.gameObject,
                teamIndex = owner.teamComponent ? owner.teamComponent.teamIndex : TeamIndex.Player,
                damage = 6f * owner.damage,
                damageType = DamageTypeCombo.GenericUtility,
                procCoefficient = 1f,
                hitEffectPrefab = SasukeAssets.hitSparkEffect,
                forceVector = Vector3.up * 2200f + aim * 800f,
                pushAwayForce = 600f,
                hitBoxGroup = group,
                isCrit = owner.RollCrit(),
            };
            // Placed at once, so the first Fire in FixedUpdate uses the head's position.
            PlaceCrush();
        }

        private static Vector3 Ground(Vector3 point)
        {
            // The ray starts 6 units above the point and reaches 14 below it; on a miss the point
            // is returned unchanged.
            return Physics.Raycast(point + Vector3.up * 6f, Vector3.down,
                out RaycastHit hit, 20f, LayerIndex.world.mask,
                QueryTriggerInteraction.Ignore) ? hit.point : point;
        }

        private bool InTheAir(Vector3 aim, float low, out Vector3 bite)
        {
            float reach = 25.5f;
            // A hit pulls the bite back by low+0.3 so the head stops short of the surface; a miss
            // puts the bite at the full 25.5 reach.
            bite = Physics.Raycast(aimFrom, aim, out RaycastHit hit, reach, LayerIndex.world.mask,
                QueryTriggerInteraction.Ignore)
                ? hit.point - aim * (low + 0.3f) : aimFrom + aim * reach;
            // Air only when the aim climbs (y at least 0.15) and no ground lies within 3.5 below
            // the bite. Example: a level aim has y 0, so the ground route is used.
            return aim.y >= 0.15f && !Physics.Raycast(bite,
                Vector3.down, out hit, 3.5f, LayerIndex.world.mask,
                QueryTriggerInteraction.Ignore);
        }

        private void Dust(Vector3 at, float size)
        {
            if (SasukeAssets.snakeDustEffect)
                EffectManager.SpawnEffect(SasukeAssets.snakeDustEffect,
                    new EffectData { origin = at, scale = size }, false);
        }

        private float HeadAlong(float ahead = 0f)
        {
            // The burrow moves at a constant 30 units per second past slamAt; ahead lets
            // LateUpdate extrapolate between fixed steps.
            if (burrowing >= 0f) return slamAt + (burrowing + ahead) * 30f;
            if (charging >= 0f)
            {
                // Ease-out over 0.85 s: at t 0.5 the head has covered 1-0.5^1.5, about 65% of the
                // way from chargeFrom to slamAt.
                float t = Mathf.Clamp01((charging + ahead) / 0.85f);
                return Mathf.Lerp(chargeFrom, slamAt, 1f - Mathf.Pow(1f - t, 1.5f));
            }
            float s = age + ahead;
            float drawSpan = coilAt - wrapFrom;
            float coilSpan = wrapTo - coilAt;
            // The summon takes 2.1 s: linear at speed wind over drawSpan, then a quadratic ease
            // over coilSpan. wind makes the ease start at that same speed. Example: drawSpan 10
            // and coilSpan 5 give wind about 9.52 per second and windEnd about 1.05 s.
            float wind = (drawSpan + 2f * coilSpan) / 2.1f;
            float windEnd = drawSpan / wind;
            if (s <= windEnd) return wrapFrom + wind * Mathf.Max(0f, s);
            float n = Mathf.Clamp01((s - windEnd) / (2.1f - windEnd));
            // From 2.1 to 2.4 s the head lunges up to 0.45 units forward and back, alongside the
            // jaw bump in Jaw; after that it holds at wrapTo.
            float head = Mathf.Clamp01((s - 2.1f) / 0.3f);
            return coilAt + coilSpan * (1f - (1f - n) * (1f - n))
                + 0.45f * Mathf.Sin(head * Mathf.PI);
        }

        private void PlaceCrush()
        {
            if (!crushBox) return;
            // The box sits 1 unit behind the mouth, facing along the path tangent.
            path.Sample(HeadAlong() - 1f, out Vector3 p, out Vector3 h, out Vector3 _);
            crushBox.SetPositionAndRotation(p, Quaternion.LookRotation(h));
        }

        private void FixedUpdate()
        {
            age += Time.fixedDeltaTime;
            // The snake is destroyed after 12 s, whatever phase it is in.
            if (age > 12f) { Destroy(gameObject); return; }
            // Read before the timers advance, so the checks below use this step's head position.
            float along = HeadAlong();
            if (burrowing >= 0f)
            {
                burrowing += Time.fixedDeltaTime;
                // Dust starts only once the head has passed the entry point.
                if (age >= nextDust && along >= entryAt)
                {
                    nextDust = age + dustInterval; Dust(entryPoint, 2f);
                }
                // Keep the tail visible through the complete retreat.
                if (along - length > entryAt + 1f) Destroy(gameObject);
                return;
            }
            if (charging >= 0f)
            {
                charging += Time.fixedDeltaTime;
                PlaceCrush();
                crush?.Fire();
                if (charging >= 0.85f) Slam();
                return;
            }
            // A scheduled fallback runs first; otherwise a lost owner or 4.5 s without a charge
            // forces one along the cast facing.
            if (fallbackAt >= 0f && age >= fallbackAt) { Charge(fallbackWay); return; }
            // Charge anyway if the cast was cancelled or the owner left.
            if (!owner || age > 4.5f) { Charge(facing); return; }
            // Dust bursts at the hole during the first 0.6 s, while the body emerges.
            if (age >= nextDust && age < 0.6f) { nextDust = age + 0.252f; Dust(hole, 1.3f); }
        }

        private void Slam()
        {
            // burrowing starts at 0, so HeadAlong continues from slamAt without a jump; dropping
            // crush stops the per-step Fire.
            charging = -1f;
            burrowing = 0f;
            if (crushBox) Destroy(crushBox.gameObject);
            crush = null;
            ShakeEmitter.CreateSimpleShakeEmitter(slamPoint, new Wave
            {
                amplitude = 3f, frequency = 18f,
                cycleOffset = 0f,
            }, 0.4f, 40f, true);
            Util.PlaySound(SasukeSounds.mandaSlam, gameObject);
            // Dust and smoke appear only for a ground slam; an air bite has no ground at
            // slamPoint.
            if (slamOnGround)
            {
                Dust(slamPoint, 4f);
                if (SasukeAssets.summonSmokeEffect)
                    EffectManager.SpawnEffect(SasukeAssets.summonSmokeEffect,
                        new EffectData { origin = slamPoint, scale = 4f }, false);
            }
            if (!authority || !owner) return;
            // Radius 8 with no falloff, 5x damage and a one-second stun; NeverHitSelf spares the
            // owner.
            new BlastAttack
            {
                attacker = owner.gameObject,
                inflictor = owner.gameObject,
                teamIndex = owner.teamComponent ? owner.teamComponent.teamIndex : TeamIndex.Player,
                attackerFiltering = AttackerFiltering.NeverHitSelf,
                position = slamPoint,
                radius = 8f,
                falloffModel = BlastAttack.FalloffModel.None,
                baseDamage = 5f * owner.damage,
                baseForce = 800f,
                bonusForce = Vector3.up * 1200f,
                crit = owner.RollCrit(),
                damageType = DamageTypeCombo.GenericUtility | DamageType.Stun1s,
                procCoefficient = 1f,
            }.Fire();
        }

        private float Jaw()
        {
            if (burrowing >= 0f) return 0f;
            if (charging >= 0f)
            {
                // During the charge the jaw holds 38° open, then closes to 10° between 0.595 s and
                // the slam at 0.85 s.
                float t = Mathf.Clamp01((charging - 0.595f) / 0.255f);
                return Mathf.Lerp(38f, 10f, t);
            }
            // During the summon it opens to 14° from 1.785 to 1.985 s, and a 20° bump peaks at 34°
            // at 2.25 s.
            float s = Mathf.Clamp01((age - 2.1f) / 0.3f);
            return Mathf.Lerp(0f, 14f, Mathf.Clamp01((age - 1.785f) / 0.2f))
                + 20f * Mathf.Sin(s * Mathf.PI);
        }

        private void LateUpdate()
        {
            if (shape == null || mesh == null) return;
            // Time.time - Time.fixedTime extrapolates the head between fixed steps, so the mesh
            // moves smoothly at render rate.
            float at = HeadAlong(Time.time - Time.fixedTime);
            float opening = Jaw() * Mathf.Deg2Rad;
            float openCos = Mathf.Cos(opening), openSin = Mathf.Sin(opening);
            // `at` is the mouth. The head occupies its first `headLength` units.
            float back = at - headLength;
            float cross = scale * girth;
            path.Sample(back, out Vector3 c, out Vector3 t, out Vector3 h);
            // bodySide is the sideways axis at the collar, built from the outward and backward
            // directions.
            Vector3 bodySide = Vector3.Cross(h, -t);

            Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            Vector3 max = -min;
            int n = vertices.Length;
            for (int k = 0; k < n; k++)
            {
                // shape.along counts back from the mouth in shape units; values under shape.neck
                // belong to the head.
                float along = shape.along[k];
                float up = shape.up[k];
                // Rotate jaw vertices about the hinge.
                if (shape.jaw[k] > 0f)
                {
                    // Rotates the vertex about the hinge by the jaw angle; shape.jaw weights the
                    // result so partly bound vertices move part of the way.
                    float dx = shape.hingeAlong - along;
                    float dy = up - shape.hingeUp;
                    float ddx = dx * openCos + dy * openSin;
                    float ddy = -dx * openSin + dy * openCos;
                    along = Mathf.Lerp(along, shape.hingeAlong - ddx, shape.jaw[k]);
                    up = Mathf.Lerp(up, shape.hingeUp + ddy, shape.jaw[k]);
                }
                Vector3 pos;
                Vector3 tan; // Along the head's own neck base/mouth axis.
                Vector3 outward;
                Vector3 side;
                float normalAlongScale;
                if (along < shape.neck)
                {
                    // The whole head uses the path's tangent at the neck.
                    pos = c + t * ((shape.neck - along) * cross);
                    tan = t;
                    outward = h;
                    side = bodySide;
                    normalAlongScale = 1;
                }
                else
                {
                    // Body vertices each sample the path at their own distance behind the collar,
                    // scaled only by scale, so the body bends along the coil.
                    path.Sample(back - (along - shape.neck) * scale, out pos, out tan, out outward);
                    // The cross-section is scaled by scale*girth but the length only by scale, so
                    // the along part of the normal takes the inverse ratio, girth.
                    normalAlongScale = girth;
                    side = Vector3.Cross(outward, -tan);
                }
                // Side and up offsets are scaled by cross; along the tail, thickness follows the
                // shape's own values.
                Vector3 p = pos + side * (shape.side[k] * cross) + outward * (up * cross);
                vertices[k] = p;
                normals[k] = (-tan * (shape.normalAlong[k] * normalAlongScale)
                    + side * shape.normalSide[k] + outward * shape.normalUp[k]).normalized;
                min = Vector3.Min(min, p);
                max = Vector3.Max(max, p);
            }
            mesh.vertices = vertices;
            mesh.normals = normals;
            // Vertices are written as world positions that move every frame, so the bounds are
            // rebuilt from them here to keep the renderer from culling the snake.
            mesh.bounds = new Bounds((min + max) * 0.5f, max - min);
        }

        private void OnDestroy()
        {
            // The runtime mesh is destroyed with the snake; the map entry is removed only if it
            // still points at this snake.
            if (mesh) Destroy(mesh);
            if (owner && byOwner.TryGetValue(owner.gameObject, out MandaSnake held) && held == this)
                byOwner.Remove(owner.gameObject);
        }
    }
}
