/*
 * Four boss attacks for Seal Ato run here as BossState subclasses: the spears, the sky fire, the
 * grab and the Kirin. Each one runs a timeline from fixedAge in FixedUpdate, and bool flags make
 * sure every event fires only once. Work that deals damage or picks targets runs only when
 * NetworkServer.active is true. Sounds, animation and movement run on every peer. The authority
 * ends each attack by handing off to BossRest through outer.SetNextState, and OnExit calls
 * Release(0.2f) before the base exit.
 */
using System;
using System.Collections.Generic;
using EntityStates;
using RoR2;
using SasukeShippudenMod.Survivors.SasukeShippuden.CursedSeal;
using UnityEngine;
using UnityEngine.Networking;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Boss
{
    // Seal Ato, the Spears: up he climbs to his usual height, charging Chidori while rings mark
    // the foes below, then throws a spear down at each marked place and drops back down.
    public class BossSpears : BossState
    {

        /// <summary>
        /// Latches: locked is set when the places are fixed, thrown when the spears fly, and
        /// resting when the hand-off to BossRest has been asked for, so each happens once.
        /// </summary>
        private bool locked;
        private bool thrown;
        private bool resting;
        /// <summary>
        /// Filled only on the server in OnEnter, so on clients this list and points stay empty. The
        /// same body can appear more than once.
        /// </summary>
        private readonly List<CharacterBody> preys = new List<CharacterBody>();
        /// <summary>
        /// One place per entry in preys, in the same order, written once at lock time.
        /// </summary>
        private readonly List<Vector3> points = new List<Vector3>();
        private Vector3 low;
        private Vector3 high;

        public override void OnEnter()
        {
            base.OnEnter();
            CharacterBody target = TargetBody;
            if (target) Face(target.corePosition);
            low = characterBody.footPosition;
            // The peak is 12 metres above the ground point BossVfx.Ground returns for his starting
            // feet.
            high = BossVfx.Ground(low, 2f, 60f) + Vector3.up * 12f;
            if (isAuthority && characterMotor) characterMotor.Motor.ForceUnground(0.2f);

            RoR2.Util.PlaySound(CursedSealSounds.flap, gameObject);
            Play("SealChidoriStart", 1.2f, 0.06f, "BufferEmpty");
            Say(SasukeVoiceLines.ChidoriSpear, true);
            RoR2.Util.PlaySound(CursedSealSounds.chidoriGather, gameObject);

            if (!NetworkServer.active) return;

            List<CharacterBody> foes = Foes();
            // At least one player is counted even with no Run, so count is never below 3.
            int players = Run.instance ? Mathf.Max(1, Run.instance.livingPlayerCount) : 1;
            // One player gives 3 spears and four players give 6.
            int count = 3 + (players - 1);
            for (int i = 0; i < count; i++)
            {
                // The first slot goes to the current target. The rest cycle through foes by index,
                // so with two foes and four slots the order is target, foes[1], foes[0], foes[1].
                CharacterBody prey = i == 0 && target ? target : (foes.Count > 0 ? foes[i % foes.Count] : target);
                // With no target and no foes the slot is skipped, so preys may end up empty and no
                // spear is thrown.
                if (!prey) continue;
                preys.Add(prey);
                BossVfx.Warn(BossVfx.Shape.Circle, prey.footPosition, Vector3.forward, 2.5f, 1.2f, BossVfx.blue, 0f, prey.gameObject, 0.45f);
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // Timeline: he rises from 0 to 0.6 s and holds until 1.4 s. The places lock at 0.75 s
            // and the spears fly at 1.2 s. He descends from 1.4 s to 2.2 s, then rests.
            float thrownAt = 1.2f;
            float age = fixedAge - thrownAt - 0.2f;
            if (fixedAge < 0.6f) PlaceFeet(Ease(low, high, fixedAge / 0.6f));
            else if (age > 0f)
            {
                PlaceFeet(Ease(high, low, age / 0.8f));
                // Only the authority changes state, and resting stops a repeat request on later
                // frames.
                if (isAuthority && !resting && age >= 0.8f)
                {
                    resting = true;
                    outer.SetNextState(new BossRest { duration = 1f, target = target });
                }
            }
            else Hold();

            // He locks the places shortly before he throws.
            if (!locked && fixedAge >= thrownAt - 0.45f)
            {
                locked = true;
                foreach (CharacterBody prey in preys)
                {
                    // A prey that has been destroyed since OnEnter is replaced by his own feet.
                    Vector3 point = prey ? GroundUnder(prey) : characterBody.footPosition;
                    // A repeated place, such as the same prey picked twice, is pushed three metres
                    // in a random direction so the spears do not land on one spot.
                    if (points.Contains(point)) point += UnityEngine.Random.insideUnitSphere.normalized * 3f;
                    points.Add(point);
                }
            }

            if (!thrown && fixedAge >= thrownAt)
            {
                thrown = true;
                Play("SealChidoriEnd", 0.7f, 0.04f, "BufferEmpty");
                Throw();
            }
        }

        private void Throw()
        {
            if (!NetworkServer.active) return;
            // With no ChidoriPoint child, the spears start from his core.
            Transform tip = Child("ChidoriPoint");
            Vector3 from = tip ? tip.position : characterBody.corePosition;

            foreach (Vector3 to in points)
            {
                BossVfx.Spear(from, to, 3f);
                // Each spear strikes bodies within 1.6 of the line from the tip to its place, with
                // coefficient 4.5 and a stun. The force points along the spear, scaled by 800.
                BossStrike.Hit(characterBody,
                    body => BossStrike.NearLine(from, to, 1.6f, body),
                    4.5f, body => (to - from).normalized * 800f, BossStrike.Stunning(RoR2.DamageTypeCombo.Generic),
                    1f, null, SasukeAssets.hitSparkEffect);
                if (SasukeAssets.eisoBlastEffect) EffectManager.SpawnEffect(SasukeAssets.eisoBlastEffect, new EffectData { origin = to, scale = 3f }, true);

                // The three branches sit 120 degrees apart behind a random starting angle. A start
                // of 30 gives 30, 150 and 270 degrees.
                float first = UnityEngine.Random.Range(0f, 120f);
                for (int b = 0; b < 3; b++)
                {
                    Vector3 direction = Quaternion.Euler(0f, first + b * 120f, 0f) * Vector3.forward;
                    // Each branch ends seven metres out, snapped to the ground and lifted half a
                    // metre.
                    Vector3 end = BossVfx.Ground(to + direction * 7f, 3f, 10f) + Vector3.up * 0.5f;
                    Vector3 start = to + Vector3.up * 0.5f;
                    if (SasukeAssets.eisoBranchEffect) EffectManager.SpawnEffect(SasukeAssets.eisoBranchEffect, new EffectData { origin = end, start = start }, true);
                    // Branch hits are narrower (1.2), weaker (2) and carry no force and no stun.
                    BossStrike.Hit(characterBody,
                        body => BossStrike.NearLine(start, end, 1.2f, body),
                        2f, null, RoR2.DamageTypeCombo.Generic, 0.5f, null, null);
                }
            }
        }

        public override void OnExit()
        {
            Release(0.2f);
            base.OnExit();
        }

        /// <summary>
        /// Only death can interrupt the attack.
        /// </summary>
        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Death;
    }

    // Seal Ato climbs off the floor, breathes fire down three times, one after another,
    // then drops back down.
    public class BossSkyFire : BossState
    {
        private const float release = 4f / 14f;

        /// <summary>
        /// -1 means no breath has begun. Next raises it to 0 on the first frame after the climb,
        /// and 2 marks the third and last breath.
        /// </summary>
        private int breathed = -1;
        private bool thrown;
        private bool done;
        private bool resting;
        private float doneAt;
        private Vector3 low;
        private Vector3 high;

        public override void OnEnter()
        {
            base.OnEnter();

            Say(SasukeVoiceLines.FormAirFire, true);
            low = characterBody.footPosition;
            high = BossVfx.Ground(low, 2f, 60f) + Vector3.up * 12f;
            Play("SealFlap", 0.6f, 0.08f, "SealFlyFast");
            RoR2.Util.PlaySound(CursedSealSounds.flap, gameObject);
            if (isAuthority && characterMotor) characterMotor.Motor.ForceUnground(0.2f);
        }

        private void Next()
        {
            breathed++;
            // Clearing thrown lets the new breath fire once.
            thrown = false;
            CharacterBody target = TargetBody;
            if (target) Face(target.corePosition);
            Play("SealAirFire", 0.75f, 0.05f, "BufferEmpty");
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // During the climb he is only placed, with no Hold and no breath yet.
            if (fixedAge < 0.6f) { PlaceFeet(Ease(low, high, fixedAge / 0.6f)); return; }

            if (done)
            {
                // The descent takes 0.8 s from the moment the last breath ended.
                float elapsed = (fixedAge - doneAt) / 0.8f;
                PlaceFeet(Ease(high, low, elapsed));
                if (isAuthority && !resting && elapsed >= 1f)
                {
                    resting = true;
                    outer.SetNextState(new BossRest { duration = 1f, target = target });
                }
                return;
            }

            Hold();
            if (breathed < 0) Next();

            // Time into the current breath. Breaths start every 0.75 s after the 0.6 s climb, so
            // the third begins at 2.1 s and ends at 2.85 s, and the rest begins at 3.65 s.
            float age = fixedAge - 0.6f - breathed * 0.75f;
            // Fire leaves about 0.21 s (3/14) into each breath.
            if (!thrown && age >= 3f / 14f)
            {
                thrown = true;
                RoR2.Util.PlaySound(SasukeSounds.fireBreath, gameObject);
                Throw();
            }

            if (age >= 0.75f)
            {
                if (breathed < 2) Next();
                else
                {
                    done = true;
                    doneAt = fixedAge;
                    RoR2.Util.PlaySound(CursedSealSounds.flap, gameObject);
                }
            }
        }

        private void Throw()
        {
            if (!NetworkServer.active) return;
            List<CharacterBody> foes = Foes();
            // The first breath aims at the target. Later breaths cycle the foes by breath number
            // when there are at least two, so with three foes breath 1 hits foes[1] and breath 2
            // hits foes[2].
            CharacterBody target = breathed == 0 || foes.Count < 2 ? TargetBody : foes[breathed % foes.Count];
            // With no target, the spot is ten metres ahead of him on the ground.
            Vector3 spot = target ? GroundUnder(target) : BossVfx.Ground(characterBody.footPosition + Forward * 10f, 2f, 200f);
            if (breathed > 0 && foes.Count < 2)
            {
                // With a single foe, the later breaths land scattered around it.
                Vector2 drift = UnityEngine.Random.insideUnitCircle.normalized * UnityEngine.Random.Range(6f, 10f);
                spot = BossVfx.Ground(spot + new Vector3(drift.x, 0f, drift.y), 6f, 30f);
            }

            Transform mouth = Child("MouthPoint");
            Vector3 from = mouth ? mouth.position : characterBody.corePosition;

            // The warning ring and the fire stream both last 1.3 s, and the blast is delayed by
            // the same time so it lands as the ring closes.
            const float seconds = 1.3f;
            BossVfx.Warn(BossVfx.Shape.Circle, spot, Vector3.forward, 7f, seconds, BossVfx.red, 0f, null, 0f);
            BossVfx.Fire(from, spot, seconds, 2f, 0f);

            // The boss is captured for the delayed blast, which checks that he still exists
            // because the state may have ended by then.
            CharacterBody owner = characterBody;
            BossStrike.After(seconds, () =>
            {
                if (!owner) return;
                // A burning blast of radius 7 lands at the spot, and BossStrike.GroundRun begins
                // there as well.
                BossStrike.Blast(owner, spot, 7f, 4f, 1200f, 500f, BossStrike.Burning(RoR2.DamageTypeCombo.Generic), 1f);
                BossStrike.GroundRun.Begin(owner, spot, 7f, 4f, 1f, false);
                BossStrike.Shake(spot, 2f, 0.3f, 50f);
            });

            // The first breath raises the clouds.
            if (breathed == 0) SasukeBossClouds.Raise(characterBody);
        }

        public override void OnExit()
        {
            Release(0.2f);
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Death;
    }

    // Seal Ato's grab: a wind-up, a low swoop past the foe, and whoever he passes through is
    // seized, thrown and carried up before he lands.
    public class BossGrab : BossState
    {
        private bool resting;
        /// <summary>
        /// Moves through Warn, Swoop, Carry and Land. A swoop that misses skips Carry and Land and
        /// goes straight to BossRest.
        /// </summary>
        private Step step;
        private float stepAt;
        private float swoopTime;
        private Vector3 from;
        private Vector3 start;
        private Vector3 end;
        private Vector3 way;
        /// <summary>
        /// Set only by Catch on the server. It stays null on clients.
        /// </summary>
        private CharacterBody caught;

        public override void OnEnter()
        {
            base.OnEnter();
            step = Step.Warn;
            from = characterBody.footPosition;

            // He faces the foe.
            CharacterBody target = TargetBody;
            // With no target he aims at a point twenty metres ahead.
            Vector3 spot = target ? GroundUnder(target) : BossVfx.Ground(from + Forward * 20f, 2f, 200f);
            Vector3 flat = BossStrike.Flat(spot - from);
            float range = flat.magnitude;
            // Unit horizontal direction to the foe. It falls back to Forward when the foe is
            // within half a metre horizontally.
            way = range > 0.5f ? flat / range : Forward;

            start = BossVfx.Ground(from, 2f, 200f);
            // Fifteen metres past the foe, fifty at most.
            float distance = Mathf.Min(50f, range + 15f);
            // The swoop ends two metres above the ground there.
            end = BossVfx.Ground(from + way * distance, 20f, 200f) + Vector3.up * 2f;

            Face(spot);
            Play("BossSealSwoopStart", 1.2f, 0.06f, "SealFlap");
            Say(SasukeVoiceLines.FormFlap, true);
            RoR2.Util.PlaySound(CursedSealSounds.flap, gameObject);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            float age = fixedAge - stepAt;
            switch (step)
            {
                case Step.Warn:
                    Hold();
                    // He holds still for 1.2 s of warning before the swoop.
                    if (age >= 1.2f)
                    {
                        step = Step.Swoop;
                        stepAt = fixedAge;
                        from = characterBody.footPosition;
                        // The swoop moves at 38 metres per second and lasts at least 0.3 s. A 35
                        // metre swoop takes about 0.92 s.
                        swoopTime = Mathf.Max(0.3f, Vector3.Distance(from, end) / 38f);
                        Play("BossSealSwoop", 0.3f, 0.05f, "SealFlyFast");
                    }
                    break;
                case Step.Swoop:
                    {
                        float rate = Mathf.Clamp01(age / swoopTime);
                        Vector3 at = Vector3.Lerp(from, end, rate);
                        // Height reaches the end height at 40% of the swoop, while the horizontal
                        // move stays linear across the whole swoop.
                        at.y = Mathf.Lerp(from.y, end.y, Mathf.Clamp01(rate * 2.5f));
                        PlaceFeet(at);
                        // Catching runs only on the server, once per frame, until a foe is held.
                        if (NetworkServer.active && !caught) Catch();
                        // A catch switches to Carry on the same frame.
                        if (caught) { Seize(); break; }
                        if (rate >= 1f)
                        {
                            // Nothing was caught: he lands and the attack is over.
                            Hold();
                            if (isAuthority && !resting)
                            {
                                resting = true;
                                Log.Info("the rival's grab missed");
                                // A miss gives a longer rest, 1.8 s, in the swoop-end pose.
                                outer.SetNextState(new BossRest { duration = 1.8f, pose = "BossSealSwoopEnd", target = target });
                            }
                        }
                        break;
                    }
                case Step.Carry:
                    // Up and along before landing.
                    PlaceFeet(Ease(from, from + Vector3.up * 15.000001f + way * 6f, age / 0.6f));
                    if (age >= 0.6f)
                    {
                        step = Step.Land;
                        stepAt = fixedAge;
                        from = characterBody.footPosition;
                        Play("BossSealSwoopEnd", 0.8f, 0.06f, "SealFlap");
                    }
                    break;
                case Step.Land:
                    // He settles 1.5 metres above the ground found below where Carry left him,
                    // over 0.8 s.
                    PlaceFeet(Ease(from, BossVfx.Ground(from, 2f, 60f) + Vector3.up * 1.5f, age / 0.8f));
                    if (isAuthority && !resting && age >= 0.8f)
                    {
                        resting = true;
                        outer.SetNextState(new BossRest { duration = 0.8f, target = target });
                    }
                    break;
            }
        }

        private void Catch()
        {
            Vector3 at = characterBody.footPosition;
            TeamIndex team = GetTeam();
            foreach (CharacterBody body in Foes())
            {
                Vector3 place = body.corePosition;
                // Reach is 3.5 metres plus both bodies' radii, measured on the horizontal plane.
                float reach = 3.5f + body.radius + characterBody.radius;
                if (BossStrike.Flat(place - at).sqrMagnitude >= reach * reach) continue;
                // Vertically, the foe's core must be between 4 metres below and 7 metres above his
                // feet. The first foe in the list that passes every check is the one caught.
                if (place.y <= at.y - 4f || place.y >= at.y + 7f) continue;
                if (!BossStrike.Foe(body, team)) continue;
                caught = body;
                return;
            }
        }

        private void Seize()
        {
            // The step change runs on every peer, but the damage and throw below run only on the
            // server.
            step = Step.Carry;
            stepAt = fixedAge;
            from = characterBody.footPosition;
            Play("BossSealGrab", 1f, 0.04f, "SealStrike3");
            RoR2.Util.PlaySound(CursedSealSounds.clawBigSwing, gameObject);

            if (!NetworkServer.active || !caught) return;
            CharacterBody prey = caught;
            Log.Info("the rival's grab caught " + prey.GetDisplayName());
            BossStrike.Hit(characterBody,
                body => body == prey,
                3f, null, RoR2.DamageTypeCombo.Generic, 1f, null, CursedSealContent.hitSparkEffect);
            KizunaMod.KizunaArena arena = KizunaMod.KizunaArena.current;
            // On the arena floor the prey is thrown out from the arena's centre. Otherwise it is
            // thrown along his travel.
            Vector3 clear = arena != null && arena.OnFloor(prey.footPosition, 2f)
                ? BossStrike.Flat(prey.footPosition - arena.center) : way;
            // Thrown outwards from the arena's centre, or along his travel off the floor.
            clear = clear.sqrMagnitude > 0.01f ? clear.normalized : way;
            // way becomes the throw direction, so Carry flies after the thrown prey.
            way = clear;

            HealthComponent health = prey.healthComponent;
            if (health && prey.characterMotor)
                health.TakeDamageForce((clear * 22f + Vector3.up * 25f) * prey.characterMotor.mass, true, true);
        }

        public override void OnExit()
        {
            Release(0.2f);
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Death;

        private enum Step
        {
            Warn,
            Swoop,
            Carry,
            Land
        }
    }

    // Seal Ato's Kirin: he climbs above the foe and gathers the clouds while a ring marks the
    // ground and small bolts fall on the players, then the dragon strikes the whole ring,
    // stunning those in it, and he swoops back down.
    public class BossKirin : BossState
    {

        /// <summary>
        /// center is the ground under the target, over is 30 metres above it, from is where he
        /// starts, and perch is where he hovers while gathering.
        /// </summary>
        private Vector3 center;
        private Vector3 over;
        private Vector3 from;
        private Vector3 perch;

        private bool gathered;
        private bool diving;
        private bool struck;
        private bool dropping;
        private bool landed;
        private int bolts;
        private int rings;
        private int clouds;
        private float radius;
        private float dropAt;
        private Vector3 dropFrom;
        private Vector3 dropTo;

        /// <summary>
        /// Timeline: he climbs for 1.4 s, the dragon is called at 7.4 s and strikes at 8.3 s, and
        /// the swoop down starts at 8.8 s.
        /// </summary>
        private float GatherEnd => 7.4f;

        public override void OnEnter()
        {
            base.OnEnter();
            CharacterBody target = TargetBody;
            center = target ? GroundUnder(target) : BossVfx.Ground(characterBody.footPosition, 2f, 200f);
            over = center + Vector3.up * 30f;
            // He picks the circle up at the spot he is already flying round, so the flight
            // becomes the charge instead of a flight that starts again on top of it.
            from = characterBody.footPosition;
            Vector3 around = BossStrike.Flat(from - center);
            around = around.sqrMagnitude > 1f ? around.normalized : Vector3.forward;
            // The perch is 38 metres above center and 14 metres out on his own side.
            perch = over + Vector3.up * 8f + around * 14f;

            Face(center);
            Say(SasukeVoiceLines.Kirin, true);
            RoR2.Util.PlaySound(SasukeSounds.kirinCast, gameObject);
            if (isAuthority && characterMotor) characterMotor.Motor.ForceUnground(0.2f);

            if (!NetworkServer.active) return;
            RoR2.Chat.SendBroadcastChat(new RoR2.Chat.SimpleChatMessage { baseToken = SasukeBoss.Token("KIRIN") });
            SasukeBossClouds.Gather(characterBody, over, 30f);
            if (SasukeAssets.kirinCloudEffect)
                EffectManager.SpawnEffect(SasukeAssets.kirinCloudEffect, new EffectData
                {
                    origin = over + Vector3.up * 10f,
                    scale = Mathf.Min(Radius(), 15f),
                    genericFloat = GatherEnd + 0.9f + 2f
                }, true);
            // The mark is scaled to the current radius, which reads the cloud count when he
            // enters, not the count spent at the strike.
            if (SasukeAssets.kirinMarkEffect)
                EffectManager.SpawnEffect(SasukeAssets.kirinMarkEffect, new EffectData
                {
                    origin = center,
                    scale = Radius(),
                    genericFloat = GatherEnd + 0.9f
                }, true);
        }

        // Ten metres, and two and a half more for each cloud he holds.
        private float Radius() => 10f + 2.5f * SasukeBossClouds.Count(characterBody);

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // Once the swoop begins, only Drop runs.
            if (dropping) { Drop(); return; }

            if (fixedAge < 1.4f) PlaceFeet(Ease(from, perch, fixedAge / 1.4f));
            else Hold();
            Face(center);

            if (NetworkServer.active)
            {
                // One ring is laid each second from 0 to 8, nine rings in all. The while loop
                // catches up if a frame skips a second. The last ring lasts only 0.3 s, so the
                // rings end together at 8.3 s.
                while (fixedAge >= rings && rings <= Mathf.CeilToInt(GatherEnd + 0.9f) - 1)
                {
                    float left = GatherEnd + 0.9f - rings;
                    BossVfx.Warn(BossVfx.Shape.Circle, center, Vector3.forward, Radius(), Mathf.Min(1.02f, left), BossVfx.blue, 0f, null, 0f);
                    rings++;
                }
                float spacing = 6f / 7f;
                // Six bolts are warned at about 1.26 s, 2.11 s, 2.97 s, 3.83 s, 4.69 s and 5.54 s
                // (spacing 6/7). Each lands one second after its warning.
                while (bolts < 6 && fixedAge >= 1.4f + spacing * (bolts + 1) - 1f) { Bolt(); bolts++; }
            }

            if (!gathered && fixedAge >= GatherEnd)
            {
                gathered = true;
                Gesture("KirinCast", 1.2f);
                RoR2.Util.PlaySound(SasukeSounds.kirinCast, gameObject);
                if (NetworkServer.active)
                {
                    // Spend returns the clouds he held. Four clouds give a radius of 20 metres.
                    clouds = SasukeBossClouds.Spend(characterBody);
                    radius = 10f + 2.5f * clouds;
                    if (SasukeAssets.kirinDragonEffect)
                        EffectManager.SpawnEffect(SasukeAssets.kirinDragonEffect, new EffectData
                        {
                            origin = center,
                            start = over,
                            scale = radius,
                            genericFloat = 0.9f
                        }, true);
                }
                // diving is set on every peer, but clouds and radius are filled only on the
                // server, where Strike uses them.
                diving = true;
            }

            if (diving && !struck && fixedAge >= GatherEnd + 0.9f)
            {
                struck = true;
                Strike();
            }

            if (struck && fixedAge >= GatherEnd + 0.9f + 0.5f)
            {
                // Not a step back but a swoop through, so the next charge is built from
                // wherever he is left rather than from the place he started this one.
                dropping = true;
                dropAt = fixedAge;
                dropFrom = characterBody.footPosition;
                CharacterBody target = TargetBody;
                Vector3 spot = target ? GroundUnder(target) : center;
                Vector3 away = BossStrike.Flat(dropFrom - spot);
                away = away.sqrMagnitude > 1f ? away.normalized : Vector3.forward;
                // He lands 6.5 metres short of the target, on his own side.
                dropTo = BossVfx.Ground(spot + away * 6.5f, 6f, 40f);
                Play("BossSealDown", 0.8f, 0.08f, "SealFlyFast");
                Say(SasukeVoiceLines.FormGrunt, false);
            }
        }

        private void Drop()
        {
            float rate = Mathf.Clamp01((fixedAge - dropAt) / 0.8f);
            // Squaring the rate makes the swoop start slowly and land fast over 0.8 s.
            PlaceFeet(Vector3.Lerp(dropFrom, dropTo, rate * rate));
            if (landed || rate < 1f) return;

            landed = true;
            RoR2.Util.PlaySound(SasukeSounds.kusanagiSwing, gameObject);
            BossStrike.Shake(dropTo, 2f, 0.4f, 40f);
            if (isAuthority)
                outer.SetNextState(new BossRest { duration = 3f, pose = "SealChidoriEnd", target = target });
        }

        // Small bolts during the gather, each on a player in turn, or inside the ring if
        // there is none.
        private void Bolt()
        {
            List<CharacterBody> foes = Foes();
            Vector3 spot;
            if (foes.Count > 0)
            {
                // bolts still holds this bolt's index, so the bolts go to the foes in turn.
                spot = GroundUnder(foes[bolts % foes.Count]);
            }
            else
            {
                // With no foes, the bolt falls at a random point inside the current ring.
                Vector2 drift = UnityEngine.Random.insideUnitCircle * Radius();
                spot = BossVfx.Ground(center + new Vector3(drift.x, 0f, drift.y), 10f, 40f);
            }
            BossVfx.Warn(BossVfx.Shape.Circle, spot, Vector3.forward, 4f, 1f, BossVfx.blue, 0f, null, 0f);
            CharacterBody owner = characterBody;
            Vector3 sky = over;
            BossStrike.After(1f, () =>
            {
                if (!owner) return;
                // The bolt is drawn from a point a tenth of the way down from the sky to the spot.
                BossVfx.Bolt(spot, sky + (spot - sky) * 0.1f, 2.5f);
                // Each bolt is a small blast of radius 4 with coefficient 1.5.
                BossStrike.Blast(owner, spot, 4f, 1.5f, 400f, 300f, RoR2.DamageTypeCombo.Generic, 0.5f);
                if (SasukeAssets.boltSound) EffectManager.SimpleSoundEffect(SasukeAssets.boltSound.index, spot, true);
            });
        }

        private void Strike()
        {
            RoR2.Util.PlaySound(SasukeSounds.kirinStrike, gameObject);
            if (!NetworkServer.active) return;

            KizunaMod.KizunaArena arena = KizunaMod.KizunaArena.current;
            float reach = radius;
            Vector3 middle = center;
            // Each cloud adds half to the coefficient, so four clouds give 6.0, that is 600%.
            float coefficient = 4f + 0.5f * clouds;
            int hits = BossStrike.Hit(characterBody,
                body => BossStrike.InCircle(middle, reach, body, 40f, 12f) && (arena == null || arena.sheltered == null || !arena.sheltered(body.corePosition)),
                coefficient, BossStrike.Away(middle, 600f, 900f), BossStrike.Stunning(RoR2.DamageTypeCombo.Generic), 1f, null, SasukeAssets.hitSparkEffect);
            Log.Info($"the rival's Kirin: {clouds} clouds, {reach:0} m, {coefficient * 100f:0} %, {hits} hit");

            if (SasukeAssets.kirinStrikeEffect)
                EffectManager.SpawnEffect(SasukeAssets.kirinStrikeEffect, new EffectData
                {
                    origin = middle,
                    start = over,
                    scale = reach
                }, true);
            if (SasukeAssets.kirinStrikeSound) EffectManager.SimpleSoundEffect(SasukeAssets.kirinStrikeSound.index, middle, true);
            // The bolt forks fall with the flash, eight of them round the ring.
            for (int i = 0; i < 8; i++)
            {
                // Eight forks, one every 45 degrees, fall at three quarters of the radius.
                Vector3 fork = Quaternion.Euler(0f, i * 45f, 0f) * Vector3.forward * (reach * 0.75f);
                BossVfx.Bolt(BossVfx.Ground(middle + fork, 10f, 40f), over + fork * 0.8f, 3f);
            }
            // The shake reaches four times the strike radius.
            BossStrike.Shake(middle, 5f, 0.8f, reach * 4f);
        }

        public override void OnExit()
        {
            Release(0.2f);
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Death;
    }
}
