/*
 * Spawns a mesh snake around a character and runs it through three timed phases: it rises from a
 * ground hole and coils around the owner's feet, then charges along a route built toward the aim,
 * and finally slams and burrows into the ground before destroying itself. Coil builds the mesh and
 * the coil path. Charge cuts that shared path at the head and appends the charge route. HeadAlong
 * turns the phase timers into an arc-length position on the path, which FixedUpdate uses to fire
 * attacks and switch phases and LateUpdate uses to re-bend every vertex each frame. A static
 * registry keeps one snake per owner.
 */
using System.Collections.Generic;
using SasukeShippudenMod.Survivors.SasukeShippuden.Modules;
using RoR2;
using UnityEngine;
using UnityEngine.Rendering;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.SkillStates
{
    // A summoned snake that coils around its owner, then dashes along the aim and slams down.
    public class MandaSnake : MonoBehaviour
    {
        /// <summary>
        /// Seconds between dust puffs at the entry point while burrowing; the early dust at the
        /// hole uses 1.8 times this.
        /// </summary>
        private const float dustInterval = 0.14f;
        /// <summary>
        /// The path the head travels. WindRound builds it, and Charge cuts and extends it; holeAt,
        /// coilAt, slamAt and entryAt are all arc lengths along it.
        /// </summary>
        readonly SnakePath path = new SnakePath();
        /// <summary>
        /// Latest snake per owner GameObject. A later Coil for the same owner overwrites the entry,
        /// and OnDestroy removes the entry only if it still points at itself.
        /// </summary>
        static readonly Dictionary<GameObject, MandaSnake> byOwner = new Dictionary<GameObject, MandaSnake>();
        CharacterBody owner;
        /// <summary>
        /// Without authority the snake only animates and plays effects; the crush hit box and the
        /// blast are created only with it.
        /// </summary>
        bool authority;
        SnakeShape shape;
        float scale, girth, headLength, length, thickness;
        Vector3 feet, aimFrom;
        Vector3 facing, right;
        Vector3 hole;
        /// <summary>
        /// Arc lengths of the coil phase: the head starts at wrapFrom, reaches coilAt at a steady
        /// speed, then eases on to wrapTo.
        /// </summary>
        float wrapFrom, coilAt, wrapTo;
        /// <summary>
        /// Phase timers use -1 for off; charging counts seconds since Charge, and chargeFrom is the
        /// head's arc length when the charge began.
        /// </summary>
        float charging = -1f, chargeFrom;
        float burrowing = -1f;
        /// <summary>
        /// Arc lengths of the slam point and of where the body enters the ground; for a ground slam
        /// they are equal.
        /// </summary>
        float slamAt, entryAt;
        Vector3 slamPoint, entryPoint;
        bool slamOnGround;
        float age, holeAt, nextDust;
        Mesh mesh;
        Vector3[] vertices, normals;
        OverlapAttack crush;
        Transform crushBox;

        /// <summary>
        /// Unity's overloaded truth test rejects a destroyed owner or snake, so a stale registry
        /// entry gives null.
        /// </summary>
        public static MandaSnake Of(GameObject owner) =>
            owner && byOwner.TryGetValue(owner, out MandaSnake snake) && snake ? snake : null;

        /// <summary>
        /// Returns null when no shape is available or the owner is gone. The facing is flattened to
        /// horizontal, and world forward replaces it when it is nearly vertical.
        /// </summary>
        public static MandaSnake Coil(CharacterBody owner, Vector3 facing, bool authority)
        {
            SnakeShape shape = SnakeShape.Get();
            if (!owner || shape == null) return null;
            facing.y = 0f;
            if (facing.sqrMagnitude < 0.01f) facing = Vector3.forward;
            MandaSnake snake = new GameObject("SasukeShippudenSummonedSnake").AddComponent<MandaSnake>();
            snake.owner = owner;
            snake.authority = authority;
            snake.shape = shape;
            snake.scale = 1.5f;
            snake.girth = 1.25f;
            // The head scales with girth in every direction, while the body scales lengthwise by
            // scale only. For example, with neck 1 and shape length 4: headLength = 1 * 1.5 * 1.25
            // = 1.875, and length = 3 * 1.5 + 1.875 = 6.375.
            snake.headLength = shape.neck * snake.scale * snake.girth;
            snake.length = (shape.length - shape.neck) * snake.scale + snake.headLength;
            snake.thickness = shape.thickness * snake.scale * snake.girth;
            snake.feet = owner.footPosition;
            snake.aimFrom = owner.aimOrigin;
            snake.facing = facing.normalized;
            // right comes out unit length because facing is horizontal and unit. Local uses right,
            // up and facing as its axes around the feet.
            snake.right = Vector3.Cross(Vector3.up, snake.facing);
            // WindRound needs length and thickness computed above. It sets hole, which the effects
            // below use.
            snake.BuildMesh();
            snake.WindRound();
            byOwner[owner.gameObject] = snake;
            if (SasukeAssets.summonSmokeEffect)
            {
                EffectManager.SpawnEffect(SasukeAssets.summonSmokeEffect,
                    new EffectData { origin = snake.feet, scale = 1.2f }, false);
                EffectManager.SpawnEffect(SasukeAssets.summonSmokeEffect,
                    new EffectData { origin = snake.hole, scale = 2.2f }, false);
            }
            snake.Dust(snake.hole, 2f);
            return snake;
        }

        void BuildMesh()
        {
            int count = shape.along.Length;
            vertices = new Vector3[count];
            normals = new Vector3[count];
            // The vertex arrays start zeroed, and LateUpdate rewrites them every frame.
            mesh = new Mesh { name = "SasukeShippudenSummonedSnake" };
            mesh.MarkDynamic();
            mesh.vertices = vertices;
            mesh.normals = normals;
            mesh.uv = shape.uv;
            // The mouth becomes a second submesh with its own material only when both a mouth
            // material and mouth triangles exist.
            bool mouth = shape.mouthMaterial && shape.mouthTriangles.Length > 0;
            mesh.subMeshCount = mouth ? 2 : 1;
            mesh.SetTriangles(shape.triangles, 0);
            if (mouth) mesh.SetTriangles(shape.mouthTriangles, 1);
            gameObject.AddComponent<MeshFilter>().sharedMesh = mesh;
            MeshRenderer renderer = gameObject.AddComponent<MeshRenderer>();
            renderer.sharedMaterials = mouth
                ? new[] { shape.material, shape.mouthMaterial }
                : new[] { shape.material };
            renderer.shadowCastingMode = ShadowCastingMode.On;
        }

        /// <summary>
        /// Maps a point in owner-relative axes (x right, y up, z forward) to world space around the
        /// recorded feet.
        /// </summary>
        Vector3 Local(float x, float y, float z) => feet + right * x + Vector3.up * y + facing * z;

        /// <summary>
        /// Builds the coil path. A spiral around the feet climbs from foot height to body height,
        /// and a neck rises behind the owner and reaches forward. A straight tail then comes up
        /// from underground at 40° to the hole where the visible body starts. Last, it sets the arc
        /// lengths that drive the coil phase.
        /// </summary>
        void WindRound()
        {
            float toeTrail = 1.6f;
            float footHalf = shape.width * scale * girth;
            float legHalf = thickness * 0.5f;
            float bodyHalf = legHalf + thickness;
            float toeHalf = thickness * 0.32f;
            float footTrailTop = toeTrail + footHalf * 0.85f;
            List<Vector3> points = new List<Vector3>();
            List<Vector3> pointHints = new List<Vector3>();

            void Neck(float x, float y, float z, Vector3 hint)
            {
                points.Add(Local(x, y, z));
                pointHints.Add(hint.normalized);
            }

            // From 990° down to 720° the ring stays wide at footTrailTop and low at toeHalf.
            // Between 720° and 630° it eases in to toeTrail radius and legHalf height; 360° is one
            // full turn in Local's x/z plane.
            for (float step = 990f; step > 630f; step -= 15f)
            {
                float t = Mathf.SmoothStep(0f, 1f, Mathf.InverseLerp(720f, 630f, step));
                Ring(points, pointHints, step, Mathf.Lerp(footTrailTop, toeTrail, t), Mathf.Lerp(toeHalf, legHalf, t));
            }
            // Here the radius stays fixed while the height climbs linearly, from legHalf at 630°
            // to bodyHalf at 270°.
            for (float step = 630f; step >= 270f; step -= 15f)
                Ring(points, pointHints, step, toeTrail, Mathf.Lerp(legHalf, bodyHalf, Mathf.InverseLerp(630f, 270f, step)));

            // The neck points climb behind the owner (negative z) to about skull height, then
            // level out and run forward over the owner.
            float skull = bodyHalf + 1.9f;
            Neck(-0.55f, bodyHalf + 0.35f, -toeTrail, Vector3.up - facing * 0.5f);
            Neck(-0.7f, bodyHalf + 1f, -toeTrail * 1.05f, -facing);
            Neck(-0.45f, skull - 0.2f, -toeTrail * 0.95f, Vector3.up * 0.6f - facing);
            Neck(-0.15f, skull + 0.1f, -toeTrail * 0.55f, Vector3.up);
            Neck(0f, skull + 0.05f, 0.1f, Vector3.up);
            Neck(0f, skull - 0.1f, 1f, Vector3.up);
            Neck(0f, skull - 0.25f, 1.9f, Vector3.up);

            List<Vector3> dense = new List<Vector3>();
            List<Vector3> denseHints = new List<Vector3>();
            SnakePath.Smooth(points, pointHints, 6, dense, denseHints);
            SnakePath look = new SnakePath();
            look.Add(dense, denseHints);

            // The visible body covers only the last length units of this path. bodyBehind is where
            // its tail end sits, and that point becomes the hole; a path shorter than the body
            // puts the hole at its start.
            float bodyBehind = Mathf.Max(0f, look.Length - length);
            Vector3 right3, ignored;
            look.Sample(bodyBehind, out hole, out right3, out ignored);
            // This is the horizontal part of the path direction at the hole, with facing as the
            // fallback when the path runs nearly vertical there.
            Vector3 siding = Vector3.ProjectOnPlane(right3, Vector3.up).sqrMagnitude > 0.001f
                ? Vector3.ProjectOnPlane(right3, Vector3.up).normalized : facing;

            float belly = 40f * Mathf.Deg2Rad;
            Vector3 tailFrom = hole - (siding * Mathf.Cos(belly) + Vector3.up * Mathf.Sin(belly)) * (length + 2f);
            List<Vector3> tail = new List<Vector3>();
            List<Vector3> tailHints = new List<Vector3>();
            for (int step = 0; step <= 20; step++)
            {
                tail.Add(Vector3.Lerp(tailFrom, hole, step / 20f));
                tailHints.Add(Vector3.up);
            }
            // Appends the coil path from the hole onward, resampled every 0.1 units.
            for (float at = bodyBehind; at <= look.Length; at += 0.1f)
            {
                Vector3 point, about;
                look.Sample(at, out point, out ignored, out about);
                tail.Add(point);
                tailHints.Add(about);
            }
            path.Add(tail, tailHints);

            // wrapFrom puts the head 0.3 units before the hole. coilAt is the point nearest the
            // back of the coil, searched from the hole onward. The Max calls keep each span at
            // least 1, so the divisions in HeadAlong stay finite.
            holeAt = path.Nearest(hole, 0f);
            wrapFrom = holeAt - 0.3f;
            coilAt = Mathf.Max(wrapFrom + 1f, path.Nearest(Local(0f, bodyHalf, -toeTrail), holeAt));
            wrapTo = Mathf.Max(coilAt + 1f, path.Length);
        }

        void Ring(
            List<Vector3> points, List<Vector3> pointHints,
            float degrees, float radius, float height)
        {
            float theta = degrees * Mathf.Deg2Rad;
            points.Add(Local(Mathf.Cos(theta) * radius, height, Mathf.Sin(theta) * radius));
            pointHints.Add(Vector3.up);
        }

        float fallbackAt = -1f;
        Vector3 fallbackWay;

        /// <summary>
        /// Arms a charge 0.15 s later in the given direction. Calling Charge before then wins,
        /// because FixedUpdate checks the charging state before this timer.
        /// </summary>
        public void ChargeUnlessReleased(Vector3 way)
        {
            fallbackAt = age + 0.15f;
            fallbackWay = way;
        }

        public void Charge(Vector3 way)
        {
            // Runs only once: it is ignored while charging or burrowing.
            if (charging >= 0f || burrowing >= 0f) return;
            Vector3 toward = way.sqrMagnitude > 0.01f ? way.normalized : facing;
            Vector3 aim = Vector3.ProjectOnPlane(toward, Vector3.up);
            aim = aim.sqrMagnitude > 0.01f ? aim.normalized : facing;
            // Read while charging is still -1, so this is the coil-phase head position. The path
            // beyond it is cut, so the charge route starts at the head.
            chargeFrom = HeadAlong(0f);
            charging = 0f;
            path.CutAfter(chargeFrom);
            path.Sample(chargeFrom, out Vector3 riseFrom, out Vector3 riseOut, out Vector3 ignored);
            float low = thickness * 0.5f;
            List<Vector3> head = new List<Vector3> { riseFrom, riseFrom + riseOut * 1.5f };
            // InTheAir gets the unflattened direction. A low aim or ground near the aimed point
            // gives a ground charge; otherwise the head flies at bite.
            slamOnGround = !InTheAir(toward, low, out Vector3 bite);
            if (slamOnGround)
            {
                toward = aim;
                // Ground charge: the route starts 4.5 units in front of the feet and follows the
                // terrain in 1.25-unit steps, for up to 22 more units.
                Vector3 ground = Ground(feet + toward * 4.5f);
                head.Add(ground + Vector3.up * low);
                Vector3 side = Vector3.Cross(Vector3.up, toward);
                for (float along = 1.25f; along <= 22f; along += 1.25f)
                {
                    Vector3 next = Ground(feet + toward * (4.5f + along));
                    Vector3 over = next - ground;
                    // Stops at a step up of more than 2.5 units, or at a surface steeper than 60°
                    // (normal.y below 0.5) between two samples.
                    if (next.y - ground.y > 2.5f
                        || (over.sqrMagnitude > 0.01f
                            && Physics.SphereCast(ground + Vector3.up * 1.5f, 0.8f, over.normalized,
                                out RaycastHit wall, over.magnitude, LayerIndex.world.mask,
                                QueryTriggerInteraction.Ignore)
                            && wall.normal.y < 0.5f))
                        break;
                    // Side-to-side sway with a 6-unit period and 0.9 amplitude, faded in over the
                    // first 3 units and out over the last 3. At along 1.25: sin(1.309) * 0.9 ≈
                    // 0.87, times 0.42 ≈ 0.36.
                    float sway = Mathf.Sin(along / 6f * 2f * Mathf.PI) * 0.9f
                        * Mathf.Clamp01(along / 3f) * Mathf.Clamp01((22f - along) / 3f);
                    head.Add(next + Vector3.up * low + side * sway);
                    ground = next;
                }
                // The head rears up past the last ground point, comes down at slamPoint 3.6 units
                // ahead, and then dives 1.2 units below it.
                head.Add(ground + toward * 1.4f + Vector3.up * 2.4f);
                head.Add(ground + toward * 2.6f + Vector3.up * 3f);
                slamPoint = Ground(ground + toward * 3.6f);
                entryPoint = slamPoint;
                head.Add(slamPoint + Vector3.up * low);
                head.Add(slamPoint + toward * 0.6f - Vector3.up * 1.2f);
            }
            else
            {
                // Air charge: a swaying straight line runs from just past the head to bite. It
                // then arcs up and over and drops to the ground 6 units further along aim.
                Vector3 start = head[1];
                Vector3 span = bite - start;
                float distance = span.magnitude;
                Vector3 line = distance > 0.5f ? span / distance : toward;
                Vector3 side = Vector3.Cross(Vector3.up, line);
                side = side.sqrMagnitude > 0.01f ? side.normalized : right;
                for (float along = 1.25f; along < distance - 0.6f; along += 1.25f)
                {
                    float sway = Mathf.Sin(along / 6f * 2f * Mathf.PI) * 0.9f
                        * Mathf.Clamp01(along / 3f) * Mathf.Clamp01((distance - along) / 3f);
                    head.Add(start + line * along + side * sway);
                }
                slamPoint = bite;
                head.Add(bite);
                Vector3 openingMark = bite + line * 1.5f + aim * 1.5f + Vector3.up * 1.2f;
                head.Add(openingMark);
                Vector3 air = bite + aim * 6f;
                // Searches 120 units down from 2 units above the landing spot; with no ground
                // found it aims 40 units below.
                entryPoint = Physics.Raycast(air + Vector3.up * 2f, Vector3.down, out RaycastHit landed,
                    120f, LayerIndex.world.mask,
                    QueryTriggerInteraction.Ignore)
                    ? landed.point : air - Vector3.up * 40f;
                head.Add(Vector3.Lerp(openingMark, entryPoint, 0.5f) + aim * 1.2f);
                head.Add(entryPoint + Vector3.up * low);
                head.Add(entryPoint + aim * 0.6f - Vector3.up * 1.2f);
            }
            List<Vector3> headHints = new List<Vector3>();
            head.ForEach(_ => headHints.Add(Vector3.up));
            List<Vector3> rise = new List<Vector3>();
            List<Vector3> riseHints = new List<Vector3>();
            SnakePath.Smooth(head, headHints, 8, rise, riseHints);
            Vector3 last = rise[rise.Count - 1];
            // Extends the end steeply down and forward, about 54° below horizontal, by length+2
            // units in 20 steps, so the whole body can follow into the ground while burrowing.
            Vector3 straight = aim - Vector3.up * 1.4f;
            Vector3 midair = straight.normalized;
            for (int step = 1; step <= 20; step++)
            {
                rise.Add(last + midair * ((length + 2f) * step / 20f));
                riseHints.Add(Vector3.up);
            }
            path.Add(rise, riseHints);
            // The search starts just past chargeFrom, so the nearest point cannot snap back onto
            // the coil. In an air charge the entry point is searched only after the slam.
            slamAt = path.Nearest(slamOnGround ? slamPoint + Vector3.up * low : slamPoint, chargeFrom + 1f);
            entryAt = slamOnGround ? slamAt : path.Nearest(entryPoint + Vector3.up * low, slamAt);

            // The sound plays on every instance, but hit detection is set up only with authority
            // and a living owner.
            Util.PlaySound("Play_loader_shift_release", gameObject);
            if (!authority || !owner) return;
            GameObject box = new GameObject("SasukeShippudenSnakeCrush");
            box.transform.SetParent(transform, false);
            box.layer = LayerIndex.projectile.intVal;
            box.transform.localScale = SasukeStaticValues.mandaCrushBox;
            crushBox = box.transform;
            HitBox hitBox = box.AddComponent<HitBox>();
            HitBoxGroup group = gameObject.AddComponent<HitBoxGroup>();
            group.groupName = "SnakeCrush";
            group.hitBoxes = new[] { hitBox };
            // Crush hits along the way deal 6 times the owner's damage and launch targets up and
            // along toward; FixedUpdate fires this every tick while charging.
            crush = new OverlapAttack
            {
                attacker = owner.gameObject,
                inflictor = owner.gameObject,
                teamIndex = owner.teamComponent ? owner.teamComponent.teamIndex : TeamIndex.Player,
                damage = 6f * owner.damage,
                damageType = DamageTypeCombo.GenericUtility,
                procCoefficient = 1f,
                hitEffectPrefab = SasukeAssets.hitSparkEffect,
                forceVector = Vector3.up * 2200f
                    + toward * 800f,
                pushAwayForce = 600f,
                hitBoxGroup = group,
                isCrit = owner.RollCrit(),
            };
            PlaceCrush();
        }

        /// <summary>
        /// Casts from 6 units above the point and down 20 units, so surfaces from 6 above to 14
        /// below are found; with no hit the point comes back unchanged.
        /// </summary>
        static Vector3 Ground(Vector3 point)
        {
            return Physics.Raycast(point + Vector3.up * 6f, Vector3.down, out RaycastHit hit,
                    20f, LayerIndex.world.mask,
                    QueryTriggerInteraction.Ignore)
                ? hit.point : point;
        }

        /// <summary>
        /// bite is where the ray from aimFrom meets the world within 25.5 units, pulled back by
        /// low+0.3, or else the far end of the ray. An aim with y under 0.15 is always a ground
        /// charge; otherwise it counts as air only if no ground lies within 3.5 units below bite.
        /// </summary>
        bool InTheAir(Vector3 aim, float low, out Vector3 bite)
        {
            float flight = 25.5f;
            bite = Physics.Raycast(aimFrom, aim, out RaycastHit stopped, flight, LayerIndex.world.mask,
                    QueryTriggerInteraction.Ignore)
                ? stopped.point - aim * (low + 0.3f) : aimFrom + aim * flight;
            if (aim.y < 0.15f) return false;
            return !Physics.Raycast(bite, Vector3.down, out _, 3.5f,
                LayerIndex.world.mask, QueryTriggerInteraction.Ignore);
        }

        void Dust(Vector3 at, float size)
        {
            if (SasukeAssets.snakeDustEffect)
                EffectManager.SpawnEffect(SasukeAssets.snakeDustEffect, new EffectData { origin = at, scale = size }, false);
        }

        /// <summary>
        /// Gives the head's arc length on path, ahead seconds into the future. While burrowing it
        /// moves at 30 units/s past slamAt; while charging it eases out from chargeFrom to slamAt
        /// over 0.85 s.
        /// </summary>
        float HeadAlong(float ahead = 0f)
        {
            if (burrowing >= 0f) return slamAt + (burrowing + ahead) * 30f;
            if (charging >= 0f)
            {
                float t = Mathf.Clamp01((charging + ahead) / 0.85f);
                return Mathf.Lerp(chargeFrom, slamAt, 1f - Mathf.Pow(1f - t, 1.5f));
            }
            // Coil phase: the steady speed duration (units per second) takes the head from
            // wrapFrom to coilAt in early seconds, then an ease-out covers coilSpan by 2.1 s. The
            // two speeds match at the handoff: with enterSpan 2.1 and coilSpan 9.45, speed is 10,
            // early is 0.21 s, and 2 * 9.45 / 1.89 is also 10.
            float step = age + ahead;
            float enterSpan = coilAt - wrapFrom;
            float coilSpan = wrapTo - coilAt;
            float duration = (enterSpan + 2f * coilSpan) / 2.1f;
            float early = enterSpan / duration;
            if (step <= early) return wrapFrom + duration * Mathf.Max(0f, step);
            float settle = Mathf.Clamp01((step - early) / (2.1f - early));
            // From 2.1 to 2.4 s the head pushes 0.45 units forward and back, in time with the jaw
            // snap in Jaw.
            float x = Mathf.Clamp01((step - 2.1f) / 0.3f);
            float lunge = 0.45f * Mathf.Sin(x * Mathf.PI);
            return coilAt + coilSpan * (1f - (1f - settle) * (1f - settle)) + lunge;
        }

        void PlaceCrush()
        {
            if (!crushBox) return;
            // The crush box sits one unit behind the head, turned toward the second vector Sample
            // returns.
            path.Sample(HeadAlong(0f) - 1f, out Vector3 at, out Vector3 right, out Vector3 ignored);
            crushBox.SetPositionAndRotation(at, Quaternion.LookRotation(right));
        }

        void FixedUpdate()
        {
            age += Time.fixedDeltaTime;
            // Hard 12 s lifetime, whatever the phase.
            if (age > 12f)
            {
                Destroy(gameObject);
                return;
            }
            float head = HeadAlong(0f);
            if (burrowing >= 0f)
            {
                burrowing += Time.fixedDeltaTime;
                // Dust starts once the head passes the entry point. The snake is destroyed once
                // its tail end is more than one unit past that point, so the whole body has gone
                // under.
                if (age >= nextDust && head >= entryAt)
                {
                    nextDust = age + dustInterval;
                    Dust(entryPoint, 2f);
                }
                if (head - length > entryAt + 1f) Destroy(gameObject);
                return;
            }
            if (charging >= 0f)
            {
                charging += Time.fixedDeltaTime;
                PlaceCrush();
                crush?.Fire();
                // 0.85 s matches the charge easing in HeadAlong, so the slam lands as the head
                // reaches slamAt.
                if (charging >= 0.85f) Slam();
                return;
            }
            if (fallbackAt >= 0f && age >= fallbackAt)
            {
                Charge(fallbackWay);
                return;
            }
            // Charges forward on its own if the owner is gone or after 4.5 s of coiling.
            if (!owner || age > 4.5f)
            {
                Charge(facing);
                return;
            }
            // Dust puffs at the hole only during the first 0.6 s.
            if (age >= nextDust && age < 0.6f)
            {
                nextDust = age + dustInterval * 1.8f;
                Dust(hole, 1.3f);
            }
        }

        /// <summary>
        /// Switches from charging to burrowing, which keeps Charge blocked, then drops the crush
        /// attack and plays the impact; ground slams add dust and smoke. With authority, an 8-unit
        /// blast with no falloff deals 5 times the owner's damage and stuns for 1 s.
        /// </summary>
        void Slam()
        {
            charging = -1f;
            burrowing = 0f;
            if (crushBox) Destroy(crushBox.gameObject);
            crush = null;
            ShakeEmitter.CreateSimpleShakeEmitter(slamPoint,
                new Wave { amplitude = 3f, frequency = 18f }, 0.4f, 40f, true);
            Util.PlaySound("Play_acrid_shift_land", gameObject);
            if (slamOnGround)
            {
                Dust(slamPoint, 4f);
                if (SasukeAssets.summonSmokeEffect)
                    EffectManager.SpawnEffect(SasukeAssets.summonSmokeEffect,
                        new EffectData { origin = slamPoint, scale = 4f }, false);
            }
            if (!authority || !owner) return;
            DamageTypeCombo wreck = DamageTypeCombo.GenericUtility;
            wreck.damageType |= DamageType.Stun1s;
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
                damageType = wreck,
                procCoefficient = 1f,
            }.Fire();
        }

        // How far the jaw is open, in degrees.
        float Jaw()
        {
            if (burrowing >= 0f) return 0f;
            // While charging, the jaw closes from 38° to 10° over the last 0.255 s of the 0.85 s
            // charge.
            if (charging >= 0f)
                return Mathf.Lerp(38f, 10f,
                    Mathf.Clamp01((charging - 0.595f) / 0.255f));
            // While coiling, it eases open to 14° between 1.785 and 1.985 s. From 2.1 to 2.4 s it
            // snaps up to 20° more and back, together with the head lunge.
            float x = Mathf.Clamp01((age - 2.1f) / 0.3f);
            return Mathf.Lerp(0f, 14f,
                       Mathf.Clamp01((age - 1.785f)
                                     / 0.2f))
                 + 20f * Mathf.Sin(x * Mathf.PI);
        }

        // The vertices are rebuilt along the path every frame; jaw vertices (jaw > 0) rotate about the hinge.
        void LateUpdate()
        {
            if (shape == null || mesh == null) return;
            // Looks ahead by the time since the last fixed step, so the motion stays smooth
            // between FixedUpdate ticks.
            float head = HeadAlong(Time.time - Time.fixedTime);
            float openAngle = Jaw() * Mathf.Deg2Rad;
            float cosine = Mathf.Cos(openAngle), sine = Mathf.Sin(openAngle);
            // The point headLength back from the tip is where the rigid head meets the bent body.
            float neckEnd = head - headLength;
            float width = scale * girth;
            path.Sample(neckEnd, out Vector3 neckPoint, out Vector3 neckForward, out Vector3 neckUp);
            Vector3 neckAcross = Vector3.Cross(neckUp, -neckForward);
            Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
            // shape.along is measured back from the head tip. Vertices before neck are laid
            // rigidly in the neck's frame; the rest are bent along the path, with each shape unit
            // taking scale units of arc length.
            for (int i = vertices.Length, k = 0; k < i; k++)
            {
                float along = shape.along[k], up = shape.up[k];
                if (shape.jaw[k] > 0f)
                {
                    // Rotates the vertex by openAngle about the hinge in the along/up plane, then
                    // blends by its jaw weight: weight 1 follows the hinge fully, and 0 stays put.
                    float dx = shape.hingeAlong - along, dz = up - shape.hingeUp;
                    float fx = dx * cosine + dz * sine, fz = -dx * sine + dz * cosine;
                    along = Mathf.Lerp(along, shape.hingeAlong - fx, shape.jaw[k]);
                    up = Mathf.Lerp(up, shape.hingeUp + fz, shape.jaw[k]);
                }
                Vector3 position, derivative, sideways, across;
                float scaleToward;
                if (along < shape.neck)
                {
                    position = neckPoint + neckForward * ((shape.neck - along) * width);
                    derivative = neckForward;
                    sideways = neckUp;
                    across = neckAcross;
                    scaleToward = 1f;
                }
                else
                {
                    path.Sample(neckEnd - (along - shape.neck) * scale, out position, out derivative, out sideways);
                    across = Vector3.Cross(sideways, -derivative);
                    // The body is stretched lengthwise by scale but sideways by scale*girth. So
                    // the along part of its normals is multiplied by girth to stay perpendicular,
                    // while the evenly scaled head uses 1.
                    scaleToward = girth;
                }
                Vector3 point = position + across * (shape.side[k] * width) + sideways * (up * width);
                vertices[k] = point;
                normals[k] = (-derivative * (shape.normalAlong[k] * scaleToward)
                    + across * shape.normalSide[k] + sideways * shape.normalUp[k]).normalized;
                min = Vector3.Min(min, point);
                max = Vector3.Max(max, point);
            }
            // The points are world positions, and the GameObject is created at the origin and
            // never moved here, so they serve as mesh coordinates directly. The bounds are
            // recomputed from them so culling follows the moving snake.
            mesh.vertices = vertices;
            mesh.normals = normals;
            mesh.bounds = new Bounds((min + max) * 0.5f, max - min);
        }

        void OnDestroy()
        {
            if (mesh) Destroy(mesh);
            // Removes the registry entry only if it still refers to this snake, so a newer snake
            // for the same owner stays registered.
            if (owner && byOwner.TryGetValue(owner.gameObject, out MandaSnake snake) && snake == this)
                byOwner.Remove(owner.gameObject);
        }
    }
}
