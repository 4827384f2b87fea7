using System;
using System.Collections.Generic;
using System.Linq;
using KizunaMod;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Boss {
    //The rival's area blows, dealt on the server through the game's own damage and hit events.
    internal static class BossStrike {
        //Blows set to land later: a fixed-update pump over a server-only list, cleared between stages.
        private static readonly List<Later> later = new List<Later>();
        private struct Later {
            public float at;
            public Action action;
        }

        private static bool hooked;

        internal static void Init() {
            // A second subscription would pump the queue twice each step.
            if (hooked) {
                return;
            }
            hooked = true;
            RoR2Application.onFixedUpdate += Tick;
            // Queued blows are dropped at a new stage, so none from the last stage land on the
            // next.
            Stage.onServerStageBegin += (_) => later.Clear();
        }

        //Runs the action later on the server; off the server it is dropped.
        internal static void After(float seconds, Action action) {
            if (!NetworkServer.active || action == null) {
                return;
            }
            // Zero or negative delays run on the next pump.
            later.Add(new Later { at = Time.fixedTime + seconds, action = action });
        }

        private static void Tick() {
            if (!NetworkServer.active || later.Count == 0) {
                return;
            }
            float now = Time.fixedTime;
            // Walking backward lets RemoveAt leave the unvisited entries in place. Blows that an
            // action schedules are appended past i, so they wait for a later pump even when
            // already due.
            for (int i = later.Count - 1; i >= 0; i--) {
                if (later[i].at > now) {
                    continue;
                }
                Action action = later[i].action;
                // Removed before it runs, so an action that throws is logged once rather than
                // retried every step.
                later.RemoveAt(i);
                try {
                    action();
                } catch (Exception e) {
                    Log.Error("the rival's delayed blow failed: " + e);
                }
            }
        }

        internal static bool Foe(CharacterBody body, TeamIndex team) {
            if (body == null || body.healthComponent == null || !body.healthComponent.alive) {
                return false;
            }
            // A body without a team component still counts as a foe unless its team value matches
            // the rival's team, None or Neutral.
            TeamIndex bodyTeam = body.teamComponent ? body.teamComponent.teamIndex : (TeamIndex)(-1);
            return bodyTeam != team && bodyTeam != TeamIndex.None && bodyTeam != TeamIndex.Neutral;
        }

        //Whoever the rival should read as its enemies: the players among them if there are any,
        //else whatever stands against him at all.
        internal static List<CharacterBody> Foes(TeamIndex team) {
            List<CharacterBody> players = new List<CharacterBody>();
            List<CharacterBody> anyone = new List<CharacterBody>();
            foreach (CharacterBody body in CharacterBody.readOnlyInstancesList) {
                if (!Foe(body, team)) {
                    continue;
                }
                (body.isPlayerControlled ? players : anyone).Add(body);
            }
            // Players are preferred. When there are no foes at all, the list comes back empty.
            return players.Count > 0 ? players : anyone;
        }

        //The vector with its height dropped.
        internal static Vector3 Flat(Vector3 v) {
            v.y = 0f;
            return v;
        }

        //Whether the target's feet come within a disc: on the ground, in its footprint.
        internal static bool InCircle(Vector3 center, float radius, CharacterBody body, float above = 6f, float below = 4f) {
            Vector3 foot = body.footPosition;
            float dy = foot.y - center.y;
            // Both bounds are strict, so with the defaults a foot exactly 6 above or 4 below is
            // out.
            if (dy >= above || dy <= -below) {
                return false;
            }
            // The reach is the root of the two squared radii added, not their sum: radius 10
            // against a body of radius 1 reaches about 10.05, not 11.
            return Flat(foot - center).sqrMagnitude <= (radius * radius) + (body.radius * body.radius);
        }

        //Whether the target stands within a forward slice from the apex: the sweep's half circle, the
        //wave's cone. Judged at the breast, like the game's own cones.
        internal static bool InSector(Vector3 apex, Vector3 forward, float radius, float halfAngle, CharacterBody body, float above = 6f) {
            Vector3 d = body.corePosition - apex;
            // The lower bound is fixed at 6 whatever `above` is.
            if (d.y > above || d.y < -6f) {
                return false;
            }
            d = Flat(d);
            float reach = radius + body.radius;
            if (d.sqrMagnitude > reach * reach) {
                return false;
            }
            // Within 2 units (4 squared) the angle to the target is unsteady, so facing is ignored
            // there.
            if (d.sqrMagnitude < 4f) {
                //Standing at the apex itself counts as hit.
                return true;
            }
            // Angle gives 0..180, so a halfAngle of 90 covers the whole forward half circle.
            return Vector3.Angle(Flat(forward), d) <= halfAngle;
        }

        //Whether the target stands along a strip from the start, sideways of the line: the lunge.
        internal static bool InStrip(Vector3 start, Vector3 forward, float length, float halfWidth, CharacterBody body, float above = 6f) {
            // A forward with no flat part normalizes to zero, which makes along and across both
            // zero.
            forward = Flat(forward).normalized;
            Vector3 d = body.footPosition - start;
            if (d.y > above || d.y < -4f) {
                return false;
            }
            float along = Vector3.Dot(Flat(d), forward);
            // Up crossed with the flat forward is the flat sideways unit. Abs lets either side
            // count.
            float across = Mathf.Abs(Vector3.Dot(Flat(d), Vector3.Cross(Vector3.up, forward)));
            // Both ends and both sides are widened by the body's radius.
            return along > -body.radius && along < length + body.radius && across < halfWidth + body.radius;
        }

        //Whether the target's breast comes within a half width of a straight segment.
        internal static bool NearLine(Vector3 from, Vector3 to, float halfWidth, CharacterBody body) {
            Vector3 d = to - from;
            // The projection is clamped to the segment's ends. A segment shorter than 0.01 is
            // treated as the point from. The distance is measured in full 3D.
            float along = d.sqrMagnitude > 0.0001f ? Mathf.Clamp01(Vector3.Dot(body.corePosition - from, d) / d.sqrMagnitude) : 0f;
            float reach = halfWidth + body.radius;
            return (from + d * along - body.corePosition).sqrMagnitude < reach * reach;
        }

        //Whether the target's feet stand in the arena's river.
        internal static bool InRiver(CharacterBody body) {
            KizunaArena arena = KizunaArena.current;
            if (arena == null || !body) {
                return false;
            }
            //Only a body grounded (or without a motor) low enough counts as in the river.
            CharacterMotor motor = body.characterMotor;
            // The 1.5 margin lets feet slightly above the water line still count.
            return (!motor || motor.isGrounded) && body.footPosition.y < arena.riverY + 1.5f;
        }

        //Deals one blow to every foe the test finds, raising the game's own hit events too, and returns
        //how many were struck; `already` keeps a blow that sweeps over time to one hit per body. The
        //shove each body takes comes from `push`.
        internal static int Hit(CharacterBody attacker, Func<CharacterBody, bool> inside, float coefficient, Func<CharacterBody, Vector3> push = null, DamageTypeCombo type = default, float proc = 1f, HashSet<HealthComponent> already = null, GameObject effect = null) {
            if (!NetworkServer.active || !attacker) {
                return 0;
            }
            // An attacker with no team component strikes as a Monster.
            TeamIndex team = attacker.teamComponent ? attacker.teamComponent.teamIndex : TeamIndex.Monster;
            int got = 0;
            //Rolled once per use, like the game's own multi-hit effects.
            bool crit = attacker.RollCrit();
            // This is a snapshot, because damage dealt in the loop can kill or spawn bodies and so
            // change the live list.
            CharacterBody[] bodies = CharacterBody.readOnlyInstancesList.ToArray();
            foreach (CharacterBody body in bodies) {
                // The shape test runs only on living foes, so `inside` never sees allies or the
                // dead.
                if (!Foe(body, team) || !inside(body)) {
                    continue;
                }
                HealthComponent health = body.healthComponent;
                // Add returns false for a body already struck. Only a body that passed the foe and
                // shape tests is recorded.
                if (already != null && !already.Add(health)) {
                    continue;
                }
                // Damage follows the attacker's current damage stat: coefficient 2 at damage 20
                // deals 40.
                DamageInfo info = new DamageInfo {
                    attacker = attacker.gameObject,
                    inflictor = attacker.gameObject,
                    damage = coefficient * attacker.damage,
                    crit = crit,
                    position = body.corePosition,
                    force = push != null ? push(body) : Vector3.zero,
                    procCoefficient = proc,
                    damageType = type,
                    damageColorIndex = DamageColorIndex.Default,
                    inflictedHurtbox = body.mainHurtBox
                };
                health.TakeDamage(info);
                // These run even when TakeDamage has just killed the body, so on-hit effects still
                // fire.
                GlobalEventManager.instance.OnHitEnemy(info, body.gameObject);
                GlobalEventManager.instance.OnHitAll(info, body.gameObject);
                if (effect) {
                    EffectManager.SpawnEffect(effect, new EffectData { origin = body.corePosition, scale = 1.5f }, true);
                }
                got++;
            }
            return got;
        }

        //Deals a blow to everyone within a radius of a point, shoved outward from it and upward.
        internal static int Blast(CharacterBody attacker, Vector3 at, float radius, float coefficient, float force, float lift, DamageTypeCombo type, float proc = 1f) {
            // The height window is the radius itself, both above and below.
            return Hit(attacker, body => InCircle(at, radius, body, radius, radius), coefficient, body => Flat(body.corePosition - at).normalized * force + Vector3.up * lift, type, proc);
        }

        //The shove a shockwave gives: outward along the ground from its touch, upward with it.
        internal static Func<CharacterBody, Vector3> Away(Vector3 from, float force, float lift) {
            return body => {
                Vector3 d = Flat(body.corePosition - from);
                // A body right at the touch point has no outward direction and is shoved along
                // world forward instead.
                return (d.sqrMagnitude > 0.01f ? d.normalized : Vector3.forward) * force + Vector3.up * lift;
            };
        }

        //The burning cloud's typing.
        internal static DamageTypeCombo Burning(DamageTypeCombo type) {
            // The flag is added to whatever typing is already there. The struct is taken by value,
            // so the caller's copy is untouched.
            type.damageType |= DamageType.IgniteOnHit;
            return type;
        }

        //The bolt cloud's typing.
        internal static DamageTypeCombo Stunning(DamageTypeCombo type) {
            type.damageType |= DamageType.Stun1s;
            return type;
        }

        //Shakes the screen around a point, brief and close, the way the game's own blows do.
        internal static void Shake(Vector3 at, float amplitude, float duration, float reach) {
            ShakeEmitter.CreateSimpleShakeEmitter(at, new Wave { amplitude = amplitude, frequency = 22f, cycleOffset = 0f }, duration, reach, true);
        }

        //Bolts struck up from random points of a ring on the ground, a few every tick for the given
        //time; with no hole in the ring the patch itself is lit too. Server only.
        private const float crackleTick = 0.2f;

        internal static void Crackle(Vector3 center, float inner, float outer, float time) {
            if (!NetworkServer.active) {
                return;
            }
            if (inner <= 0f) {
                // The patch is drawn only for a full disc, not for a ring with a hole.
                BossVfx.GroundPatch(center, outer, time, true);
            }
            // The bolt count follows the ring's area, clamped to 2..8. Outer 20 with no hole gives
            // 400/120, which rounds to 3; outer 40 would give 13 and is held at 8.
            int perTick = Mathf.Clamp(Mathf.RoundToInt((outer * outer - inner * inner) / 120f), 2, 8);
            // Every tick is queued up front. A time of 1 queues at 0, 0.2, 0.4, 0.6 and 0.8; the
            // 0.05 margin drops a tick that would fall on the very end.
            for (float at = 0f; at < time - 0.05f; at += crackleTick) {
                After(at, () => {
                    for (int i = 0; i < perTick; i++) {
                        float angle = UnityEngine.Random.Range(0f, (float)Math.PI * 2f);
                        // Taking the root of a uniform pick between the squared radii spreads the
                        // bolts evenly over the ring's area rather than bunching them near the
                        // middle.
                        float dist = Mathf.Sqrt(UnityEngine.Random.Range(inner * inner, outer * outer));
                        Vector3 foot = BossVfx.Ground(center + new Vector3(Mathf.Cos(angle), 0f, Mathf.Sin(angle)) * dist, 4f, 12f);
                        BossVfx.Bolt(foot, foot + Vector3.up * UnityEngine.Random.Range(1f, 2.5f) + UnityEngine.Random.insideUnitSphere * 1.5f, 1f);
                    }
                });
            }
        }

        //A patch on the ground that hits whoever stands within it twice a second for its time,
        //burning unless it is the lightning one.
        internal class GroundRun : MonoBehaviour {
            private const float tick = 0.5f;

            public CharacterBody owner;
            public Vector3 center;
            public float radius;
            public float time;
            public float perSecond;
            public bool lightning;
            private float age;
            private float next;

            internal static void Begin(CharacterBody owner, Vector3 at, float radius, float time, float perSecond, bool lightning) {
                if (!NetworkServer.active || !owner) {
                    return;
                }
                GameObject host = new GameObject(lightning ? "SasukeBossCharged" : "SasukeBossBurning");
                GroundRun run = host.AddComponent<GroundRun>();
                run.owner = owner;
                // The center is set on the ground, so the height window below is measured from the
                // floor.
                run.center = BossVfx.Ground(at, 3f, 25f);
                run.radius = radius;
                run.time = time;
                run.perSecond = perSecond;
                run.lightning = lightning;
                BossVfx.GroundPatch(run.center, radius, time, lightning);
            }

            private void FixedUpdate() {
                // age is checked before it grows, so the last tick can land on the final step.
                if (!NetworkServer.active || !owner || age >= time) {
                    UnityEngine.Object.Destroy(gameObject);
                    return;
                }
                age += Time.fixedDeltaTime;
                if (age < next) {
                    return;
                }
                // Stepping from next rather than age keeps the hits on a half-second grid. Because
                // next starts at 0, the first hit lands on the first step.
                next = next + tick;
                DamageTypeCombo type = lightning ? DamageTypeCombo.Generic : Burning(DamageTypeCombo.Generic);
                // Each hit deals half the per-second rate, so two hits a second add up to it:
                // perSecond 3 deals 1.5 a hit.
                Hit(owner, body => InCircle(center, radius, body, 2.5f, 2f), perSecond * tick, null, type, 0.2f);
            }
        }

        //A ball of fire flown from one point to another over the flight time, burning those it passes
        //once each; `arrive` runs when it gets there.
        internal class BallRun : MonoBehaviour {
            private CharacterBody owner;
            private Vector3 from;
            private Vector3 to;
            private float flight;
            private float width;
            private float damage;
            private float age;
            private Action arrive;
            private readonly HashSet<HealthComponent> passed = new HashSet<HealthComponent>();

            internal static void Begin(CharacterBody owner, Vector3 from, Vector3 to, float flight, float width, float damage, Action arrive) {
                if (!NetworkServer.active || !owner) {
                    return;
                }
                GameObject host = new GameObject("SasukeBossBall");
                BallRun run = host.AddComponent<BallRun>();
                run.owner = owner;
                run.from = from;
                run.to = to;
                // The 0.1 floor keeps age / flight from dividing by zero.
                run.flight = Mathf.Max(0.1f, flight);
                run.width = width;
                run.damage = damage;
                run.arrive = arrive;
            }

            private void FixedUpdate() {
                if (!NetworkServer.active || !owner) {
                    UnityEngine.Object.Destroy(gameObject);
                    return;
                }
                age += Time.fixedDeltaTime;
                float t = Mathf.Clamp01(age / flight);
                Vector3 point = Vector3.Lerp(from, to, t);
                // With no damage the ball only flies, and it still lands.
                if (damage > 0f) {
                    Hit(owner, body => (body.corePosition - point).sqrMagnitude < (width + body.radius) * (width + body.radius), damage, Away(point, 900f, 300f), Burning(DamageTypeCombo.Generic), 1f, passed, SasukeAssets.hitSparkEffect);
                }
                if (t < 1f) {
                    return;
                }
                // Exceptions are caught so the Destroy below still runs. Otherwise t stays at 1
                // and arrive would fire again on every step.
                try {
                    arrive?.Invoke();
                } catch (Exception e) {
                    Log.Error("the rival's ball of fire failed landing: " + e);
                }
                UnityEngine.Object.Destroy(gameObject);
            }
        }

        //Watches a body for up to a few seconds; once its feet pass the edge around the center it is
        //shoved back against the cut, and the watch ends.
        internal class Brake : MonoBehaviour {
            private const float longest = 3f;
            private CharacterBody body;
            private Vector3 center;
            private Vector3 cut;
            private float edge;
            private float age;

            internal static void Begin(CharacterBody body, Vector3 center, float edge, Vector3 cut) {
                if (!NetworkServer.active || !body) {
                    return;
                }
                GameObject host = new GameObject("SasukeBossBrake");
                Brake run = host.AddComponent<Brake>();
                run.body = body;
                run.center = center;
                run.edge = edge;
                // Flattened so the shove back is level.
                run.cut = Flat(cut);
            }

            private void FixedUpdate() {
                age += Time.fixedDeltaTime;
                // The watch ends on death, loss of the body, or after 3 seconds with no crossing.
                if (!body || !body.healthComponent || !body.healthComponent.alive || age > longest) {
                    UnityEngine.Object.Destroy(gameObject);
                    return;
                }
                // While the feet stay inside the edge, the watch goes on.
                if (Flat(body.footPosition - center).sqrMagnitude < edge * edge) {
                    return;
                }
                CharacterMotor motor = body.characterMotor;
                if (motor) {
                    //Pushed back against the cut, scaled by the body's mass.
                    body.healthComponent.TakeDamageForce(-cut * motor.mass, true, false);
                }
                UnityEngine.Object.Destroy(gameObject);
            }
        }
    }
}
