/*
 * Fires a charged lightning spear: a short gather, then a single release that stuns along a line
 * and bursts at its end. The authority fixes heat, direction and reach on entry and serializes
 * them, so every copy draws the same spear. During the gather, each copy crackles bolts around the
 * hand, and once fixedAge reaches the gather time each copy runs Thrust exactly once. Inside
 * Thrust, the authority fires the stun bullet and the burst, while the server spends heat to
 * branch lightning to enemies ranked by EnemiesNear. BlastRadius sizes the burst, the branch
 * search and the spear visual alike, and the authority returns to main 0.55 s after the release.
 */
namespace SasukeShippudenMod.Survivors.SasukeShippuden.SkillStates
{
    using System.Collections.Generic;
    using System.Linq;
    using EntityStates;
    using RoR2;
    using SasukeShippudenMod.Modules;
    using SasukeShippudenMod.Survivors.SasukeShippuden.Bonds;
    using SasukeShippudenMod.Survivors.SasukeShippuden.Components;
    using SasukeShippudenMod.Survivors.SasukeShippuden.Nature;
    using UnityEngine;
    using UnityEngine.Networking;

    /// <summary>Chidori Spear: the charged release - a stun shot ahead and a burst at the aim point; stored heat branches the lightning
    /// to nearby enemies, one branch per four heat.</summary>
    public class ChidoriEiso : BaseSkillState
    {
        /// <summary>
        /// Seconds between crackle bolts during the gather.
        /// </summary>
        private const float crackleInterval = 0.05f;

        /// <summary>
        /// Unit vector from the hand toward the aim point, set on the authority and carried to the
        /// other copies by OnSerialize.
        /// </summary>
        private Vector3 direction;
        /// <summary>
        /// Distance to the aim point, capped at 45; Thrust raises it to at least 2.
        /// </summary>
        private float reach;
        /// <summary>
        /// Heat read once at entry, which sets the burst size, the burst damage and the spear
        /// visual; Branch spends the live store separately, so the two can differ.
        /// </summary>
        private int knownHeat;
        /// <summary>
        /// Charge time in seconds; the release happens when fixedAge reaches it.
        /// </summary>
        private float gather;
        /// <summary>
        /// Set by Thrust so the release fires once, and used to lower the interrupt priority
        /// afterward.
        /// </summary>
        private bool thrust;
        private float nextCrackle;
        private GameObject handLightning;
        private BodyCurrent current;

        public override void OnEnter()
        {
            base.OnEnter();
            if (this.isAuthority)
            {
                // Only the authority samples these; other copies receive them through
                // OnDeserialize.
                this.knownHeat = Heat.Known(this.characterBody);
                Transform hand = this.FindModelChild("ChidoriPoint");
                Vector3 origin = hand ? hand.position : this.characterBody.corePosition;
                Ray aim = this.GetAimRay();
                Vector3 toTarget = Targets.AimPoint(this.gameObject, aim, 45f) - origin;
                // If the aim point is within 1 unit of the hand, the offset is too short to trust,
                // so the raw aim direction is used instead.
                this.direction = toTarget.sqrMagnitude > 1f ? toTarget.normalized : aim.direction.normalized;
                this.reach = Mathf.Min(toTarget.magnitude, 45f);
            }

            // Scales with attack speed but never drops below 0.1 s: speed 1 gives 0.3 s, speed 2
            // gives 0.15 s, and speed 4 would give 0.075 s, so it is clamped to 0.1 s.
            this.gather = Mathf.Max(0.1f, 0.3f / this.attackSpeedStat);
            BladeNature.Set(this.gameObject, false);

            this.PlayCrossfade("FullBody, Override", "ChidoriStart", "Roll.playbackRate", this.gather * 1.4f, 0.04f);
            Transform chidoriPoint = this.FindModelChild("ChidoriPoint");
            if (chidoriPoint && SasukeAssets.chidoriPrefab)
            {
                // Parented to the hand; Thrust destroys it 0.35 s after the release, and OnExit
                // destroys it if the state ends sooner.
                this.handLightning = Object.Instantiate(SasukeAssets.chidoriPrefab, chidoriPoint);
                this.handLightning.transform.localPosition = Vector3.zero;
                this.handLightning.transform.localRotation = Quaternion.identity;
                this.handLightning.transform.localScale = Vector3.one * 1.6f;
            }
            this.current = new BodyCurrent(this.GetModelTransform());

            Util.PlaySound(SasukeSounds.bladeCrackle, this.gameObject);
            StormVoice.Say(this.gameObject, SasukeVoiceLines.ChidoriSpear, 1f, true);
            // Aim mode covers the gather, the 0.55 s recovery and a further half second.
            this.StartAimMode(this.gather + 0.55f + 0.5f);
            if (NetworkServer.active)
            {
                // Buffs are added on the server only.
                this.characterBody.AddTimedBuff(SasukeBuffs.slowedBuff, this.gather + 0.55f); // the gather plants him for the charge and recovery
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // Ticked every frame in both the gather and the recovery.
            this.current.Tick(this.fixedAge);
            if (!this.thrust)
            {
                if (this.fixedAge >= this.nextCrackle)
                {
                    // Runs on every copy, so each sees its own random crackle; at 0.05 s apart, a
                    // 0.3 s gather shows about six bolts.
                    this.nextCrackle = this.fixedAge + crackleInterval;
                    Transform hand = this.FindModelChild("ChidoriPoint");
                    if (hand)
                    {
                        // The spread widens as the charge builds, from 0.5 to 1.4: halfway through
                        // it is 0.95, and Lerp clamps it at 1.4 beyond the end.
                        float radius = Mathf.Lerp(0.5f, 1.4f, this.fixedAge / this.gather);
                        LightningBolt.Create(hand.position, hand.position + (Random.onUnitSphere * radius), 0.05f, 0.09f, false, false);
                    }
                }

                // Every copy reaches this, and the thrust flag limits it to one call per copy.
                if (this.fixedAge >= this.gather)
                {
                    this.Thrust();
                }
            }

            // Only the authority ends the state; the recovery is the 0.55 s after the gather.
            if (this.isAuthority && this.fixedAge >= this.gather + 0.55f)
            {
                this.outer.SetNextStateToMain();
            }
        }

        public static float BlastRadius(float heat)
        {
            // Grows 0.12 per heat from a base of 5 and caps at 11, reached at heat 50; heat 25
            // gives 8.
            return Mathf.Min(11f, 5f + (heat * 0.12f));
        }

        private void Thrust()
        {
            // Set before anything else so FixedUpdate never calls Thrust a second time.
            this.thrust = true;
            // The end clip finishes the gather - one clip from charge to release
            this.PlayCrossfade("FullBody, Override", "ChidoriEnd", "Roll.playbackRate", 0.88f, 0.03f);

            Transform hand = this.FindModelChild("ChidoriPoint");
            Vector3 origin = hand ? hand.position : this.characterBody.corePosition;
            // If no usable direction was set (squared length 0.5 or less), the character's facing
            // stands in.
            Vector3 forward = this.direction.sqrMagnitude > 0.5f ? this.direction : (this.characterDirection ? this.characterDirection.forward : this.transform.forward);
            float length = Mathf.Max(2f, this.reach);
            // A wall inside the reach shortens the line, but hits within 1 unit are ignored so the
            // spear is not cut to nothing: with reach 30, a wall at 12 gives length 12, while a
            // wall at 0.6 keeps 30.
            if (Physics.Raycast(origin, forward, out RaycastHit wall, length, LayerIndex.world.mask, QueryTriggerInteraction.Ignore) && wall.distance > 1f)
            {
                length = wall.distance;
            }
            Vector3 end = origin + (forward * length);

            // The visual takes the same heat and radius as the burst, so what is drawn matches
            // what hits.
            LightningSpear.Create(hand, origin, end, this.knownHeat, BlastRadius(this.knownHeat), this.gameObject);
            Util.PlaySound(SasukeSounds.chidoriBlast, this.gameObject);
            ShakeEmitter.CreateSimpleShakeEmitter(origin, new Wave { amplitude = 2.5f, frequency = 30f }, duration: 0.3f, radius: 25f, amplitudeTimeDecay: true);
            if (this.handLightning)
            {
                Object.Destroy(this.handLightning, 0.35f);
            }

            if (this.isAuthority)
            {
                // The bullet starts 1.5 units behind the body core and its length adds back that
                // 1.5 plus the hand offset: a hand 1 unit from the core and a length of 20 give
                // 22.5.
                this.Shoot(this.characterBody.corePosition - (forward * 1.5f), forward, length + (origin - this.characterBody.corePosition).magnitude + 1.5f);
                // The burst lands at the end of the possibly shortened line.
                this.Burst(end);
            }

            if (NetworkServer.active)
            {
                // Heat is spent on the server only, so the branches come from there.
                this.Branch(origin, end);
            }
        }

        private DamageTypeCombo Stunning()
        {
            DamageTypeCombo combo = DamageTypeCombo.GenericSpecial;
            // Adds the stun on top of the special damage type.
            combo.damageType |= DamageType.Stun1s;
            return combo;
        }

        private void Shoot(Vector3 from, Vector3 aimed, float length) // the stun path reaches the aim point
        {
            // One ray 1.4 wide with no spread and no falloff; a stopperMask of 0 means no layer
            // stops it, so it passes through every target on the line.
            BulletAttack bullet = new BulletAttack
            {
                owner = this.gameObject,
                weapon = this.gameObject,
                origin = from,
                aimVector = aimed,
                maxDistance = length,
                radius = 1.4f,
                bulletCount = 1,
                minSpread = 0f,
                maxSpread = 0f,
                damage = 4f * this.damageStat,
                damageType = this.Stunning(),
                procCoefficient = 1f,
                force = 600f,
                isCrit = this.RollCrit(),
                falloffModel = BulletAttack.FalloffModel.None,
                stopperMask = 0,
                smartCollision = true,
                hitEffectPrefab = SasukeAssets.hitSparkEffect,
                tracerEffectPrefab = null,
                muzzleName = ""
            };

            SasukeDamage.MarkCurrent(bullet);
            SasukeDamage.MarkEiso(bullet);
            bullet.Fire();
        }

        private void Burst(Vector3 at)
        {
            // Damage rises 0.3 per heat from 8: heat 20 gives 14 times damage over a radius of
            // 7.4.
            BlastAttack blast = new BlastAttack
            {
                attacker = this.gameObject,
                inflictor = this.gameObject,
                teamIndex = this.GetTeam(),
                attackerFiltering = AttackerFiltering.NeverHitSelf,
                position = at,
                radius = BlastRadius(this.knownHeat),
                falloffModel = BlastAttack.FalloffModel.None,
                baseDamage = (8f + (0.3f * this.knownHeat)) * this.damageStat,
                baseForce = 1200f,
                bonusForce = Vector3.up * 600f,
                crit = this.RollCrit(),
                damageType = this.Stunning(),
                procCoefficient = 1f
            };

            SasukeDamage.MarkCurrent(blast);
            SasukeDamage.MarkEiso(blast);
            blast.Fire();
        }

        private void Branch(Vector3 from, Vector3 at)
        {
            // The live heat store is spent here, not knownHeat.
            float collected = Heat.Spend(this.characterBody);
            float radius = BlastRadius(this.knownHeat);
            if (SasukeKizuna.AmaterasuUnder(this.characterBody, at, radius))
            {
                // A flat 20 is added when the burst area holds Amaterasu.
                collected += 20f;
            }

            collected += SasukeKizuna.MistUnder(this.characterBody, at, radius);
            // Rounds down: 23 collected heat gives 5 branches, and anything under 4 gives none.
            int branches = Mathf.FloorToInt(collected / 4f); // one branch per four heat
            // The stats, Kirin and unlock calls run before the zero-branch return, so they see
            // every release.
            HeatStats.Count(Mathf.RoundToInt(collected), branches);
            SasukeKizuna.KirinCalled(this.characterBody, at, branches);
            SasukeSkillUnlocks.SpecialCashed(this.characterBody, collected);

            if (branches <= 0)
            {
                return;
            }

            // Sorted best first, so enemies the spear or the burst already struck come last.
            List<KeyValuePair<HealthComponent, Vector3>> enemies = EnemiesNear(from, at, radius, this.GetTeam());
            if (enemies.Count == 0)
            {
                return;
            }

            // At most 12 blasts, but the total damage still follows every branch: 18 branches give
            // 12 blasts of 2×18/12 = 3 times damage each.
            int count = Mathf.Min(branches, 12);
            float each = 2f * this.damageStat * branches / count;
            // One crit roll is shared by all branches.
            bool crit = this.RollCrit();
            for (int i = 0; i < count; i++)
            {
                // Wraps when there are fewer enemies than branches: 5 branches over enemies A and
                // B strike A, B, A, B, A.
                HealthComponent target = enemies[i % enemies.Count].Key;
                Vector3 link = enemies[i % enemies.Count].Value;
                // A dead entry still uses up its slot, so it is not replaced by another target.
                if (!target || !target.body)
                {
                    continue;
                }

                Vector3 center = target.body.corePosition;
                // A small blast at the target's core at half proc, with no stun.
                BlastAttack branch = new BlastAttack
                {
                    attacker = this.gameObject,
                    inflictor = this.gameObject,
                    teamIndex = this.GetTeam(),
                    attackerFiltering = AttackerFiltering.NeverHitSelf,
                    position = center,
                    radius = 2f,
                    falloffModel = BlastAttack.FalloffModel.None,
                    baseDamage = each,
                    baseForce = 300f,
                    crit = crit,
                    damageType = DamageTypeCombo.GenericSpecial,
                    procCoefficient = 0.5f
                };
                SasukeDamage.MarkCurrent(branch);
                SasukeDamage.MarkEiso(branch);
                branch.Fire();
                if (SasukeAssets.eisoBranchEffect)
                {
                    // Drawn from the leap point to the target.
                    EffectManager.SpawnEffect(SasukeAssets.eisoBranchEffect, new EffectData { origin = center, start = link }, transmit: true);
                }
            }
        }

        /// <summary>Enemies near the spear's line or its burst, nearest first, each with the point its branch leaps from.</summary>
        private static List<KeyValuePair<HealthComponent, Vector3>> EnemiesNear(Vector3 from, Vector3 at, float burst, TeamIndex team)
        {
            // Keeps one entry per health component, holding its best score and its leap point,
            // because a body can have many colliders and can show up in both scans.
            Dictionary<HealthComponent, KeyValuePair<float, Vector3>> best = new Dictionary<HealthComponent, KeyValuePair<float, Vector3>>();
            int mask = LayerIndex.entityPrecise.mask;
            // A 10-wide capsule along the spear plus a sphere 10 beyond the burst; the two scans
            // overlap, and the dictionary removes the duplicates.
            Collider[] near = Physics.OverlapCapsule(from, at, 10f, mask, QueryTriggerInteraction.Collide)
                .Concat(Physics.OverlapSphere(at, burst + 10f, mask, QueryTriggerInteraction.Collide)).ToArray();
            foreach (Collider collider in near)
            {
                HurtBox hurtBox = collider.GetComponent<HurtBox>();
                HealthComponent health = hurtBox ? hurtBox.healthComponent : null;
                // Skips anything without health, anything dead, and anything the friendly-fire
                // rules spare.
                if (!health || !health.alive || !FriendlyFireManager.ShouldDirectHitProceed(health, team))
                {
                    continue;
                }

                Vector3 position = hurtBox.transform.position;
                Vector3 nearest = LightningSpear.Nearest(from, at, position);
                float wire = Vector3.Distance(position, nearest);
                // Negative when the enemy is inside the burst.
                float after = Vector3.Distance(position, at) - burst;
                float far = Mathf.Min(wire, after);
                // For example, an enemy 8 from the line and 3 outside the burst scores 3, while
                // one 1 inside the burst scores -1 + 1000 = 999.
                if (wire < 2.4f || after < 0f)
                {
                    far += 1000f; // already struck by the spear or the burst: branches go to the others first
                }

                if (!best.TryGetValue(health, out KeyValuePair<float, Vector3> seen) || far < seen.Key)
                {
                    // The branch leaps from the nearest point on the line if that is closer,
                    // otherwise from the burst center.
                    best[health] = new KeyValuePair<float, Vector3>(far, wire <= after ? nearest : at);
                }
            }

            // Ascending score, so the lowest score comes first.
            return best.OrderBy(pair => pair.Value.Key).Select(pair => new KeyValuePair<HealthComponent, Vector3>(pair.Key, pair.Value.Value)).ToList();
        }

        public override void OnExit()
        {
            // Covers a state that ends before Thrust has scheduled the destroy.
            if (this.handLightning)
            {
                Object.Destroy(this.handLightning);
            }

            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            // During the gather a higher priority is needed to interrupt; after the release a
            // plain skill can.
            return this.thrust ? InterruptPriority.Skill : InterruptPriority.PrioritySkill;
        }

        public override void OnSerialize(NetworkWriter writer)
        {
            base.OnSerialize(writer);
            // The write order must match the read order in OnDeserialize.
            writer.Write(this.direction);
            writer.Write(this.reach);
            writer.Write(this.knownHeat);
        }

        public override void OnDeserialize(NetworkReader reader)
        {
            base.OnDeserialize(reader);
            this.direction = reader.ReadVector3();
            this.reach = reader.ReadSingle();
            this.knownHeat = reader.ReadInt32();
        }
    }
}
