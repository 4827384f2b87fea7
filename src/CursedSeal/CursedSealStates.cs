/*
 * Holds the entity states for a transformed form, plus a small component that tracks a timed
 * window. SealPrimary routes each press: on the ground, or in the air outside the window, it goes
 * to SealStrike; inside the window it goes to SealAirClaw or SealAirFire, alternating on
 * AirChain's hit count. SealChidoriGather always hands off to SealChidoriRush, which bursts on an
 * enemy, a wall or a timeout and then waits out a recovery. SealFlap launches the body, calls
 * WingFury.Start, and that deadline is what WingFury.Active checks later. Only the authority
 * changes states, only the server adds buffs, and OnSerialize/OnDeserialize send aim and step data
 * to other copies.
 */
using System.Linq;
using EntityStates;
using RoR2;
using RoR2.Audio;
using RoR2.Projectile;
using RoR2.Skills;
using SasukeShippudenMod.Forms;
using SasukeShippudenMod.Modules;
using SasukeShippudenMod.Survivors.SasukeShippuden;
using SasukeShippudenMod.Survivors.SasukeShippuden.Components;
using SasukeShippudenMod.Survivors.SasukeShippuden.CursedSeal;
using SasukeShippudenMod.Survivors.SasukeShippuden.Nature;
using SasukeShippudenMod.Survivors.SasukeShippuden.SkillStates;
using UnityEngine;
using UnityEngine.Networking;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.CursedSeal
{
    /// <summary>Exit of the Cursed Seal form.</summary>
    public class CursedSealRevert : BaseState
    {
        /// <summary>
        /// Shortest time the revert must run before skill input can cancel it. It also sets the
        /// interrupt threshold in GetMinimumInterruptPriority.
        /// </summary>
        private const float minimumAge = 0.15f;

        public override void OnEnter()
        {
            base.OnEnter();
            // Called on every instance, before the server-only exit below.
            FormController.ShowNow(gameObject, false);
            if (NetworkServer.active)
            {
                FormController.ServerExit(characterBody);
            }
            PlayCrossfade("FullBody, Override", "SealExit", "Roll.playbackRate", 0.675f, 0.05f);
            Util.PlaySound(CursedSealSounds.transformEnd, gameObject);
            StormVoice.Say(gameObject, SasukeVoiceLines.AwakenEnd);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (!isAuthority)
            {
                return;
            }
            // Only the authority ends the state. It ends when exitDuration has passed, or after
            // minimumAge once SkillCancel.Requested returns true. For example, a cancel at 0.1s is
            // ignored, and the same cancel at 0.2s ends the state.
            if (fixedAge >= CursedSealStaticValues.exitDuration || (fixedAge >= minimumAge && SkillCancel.Requested(skillLocator, inputBank, true)))
            {
                outer.SetNextStateToMain();
            }
        }

        public override void OnExit()
        {
            // A revert cut short would leave the exit animation playing, so the override layer
            // crossfades to BufferEmpty. A revert that runs its full length skips this.
            if (fixedAge < CursedSealStaticValues.exitDuration)
            {
                PlayCrossfade("FullBody, Override", "BufferEmpty", 0.15f);
            }
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            // Before 0.15s only PrioritySkill or higher can interrupt; after that any state can.
            return fixedAge < minimumAge ? InterruptPriority.PrioritySkill : InterruptPriority.Any;
        }
    }

    /// <summary>
    /// Primary in the form: a strike from the ground or the air, or, while Wing Fury holds, claw and fire in turn.
    /// </summary>
    public class SealPrimary : BaseSkillState, SteppedSkillDef.IStepSetter, IFormState
    {
        /// <summary>Supplied by the active skill — position in the 1/2/3/4 chain.</summary>
        public int step;

        /// <summary>
        /// The stepped skill definition calls this through IStepSetter before OnEnter, so step
        /// holds this press's index.
        /// </summary>
        public void SetStep(int i)
        {
            step = i;
        }

        /// <summary>
        /// Only the authority picks the follow-up state. Other copies receive the chosen state
        /// through the state machine.
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();
            if (!isAuthority)
            {
                return;
            }
            if (isGrounded)
            {
                outer.SetNextState(new SealStrike { swingIndex = step });
                return;
            }
            if (!WingFury.Active(gameObject))
            {
                outer.SetNextState(new SealStrike { swingIndex = step, airborne = true });
                return;
            }
            AirChain chain = AirChain.Get(gameObject);
            // The parity of hits decides which attack comes next: 0 gives claw, 1 gives fire, 2
            // gives claw again. The count goes up after the choice, so the first press in a window
            // is a claw if the chain starts at zero.
            if (chain.hits % 2 == 0)
            {
                outer.SetNextState(new SealAirClaw());
            }
            else
            {
                outer.SetNextState(new SealAirFire());
            }
            chain.hits++;
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Skill;
        }
        public override void OnSerialize(NetworkWriter writer)
        {
            base.OnSerialize(writer);
            // Writes step so remote copies of this state carry the same index. The order must
            // match OnDeserialize.
            writer.Write(step);
        }
        public override void OnDeserialize(NetworkReader reader)
        {
            base.OnDeserialize(reader);
            step = reader.ReadInt32();
        }
    }

    /// <summary>
    /// One swing of a four-step melee chain, grounded or airborne. The per-step tables, indexed by
    /// the clamped step, supply the animation state, the hit windows, the early-exit share and the
    /// tuning. The fourth swing is the finisher, with a launching force. When airborne, the
    /// authority also lunges via AirFollow and holds height via AirHold.
    /// </summary>
    public class SealStrike : MultiBlow, IFormState
    {
        public bool airborne;

        private static readonly string[] states = { "SealStrike1", "SealStrike2", "SealStrike3", "SealStrike4" };
        /// <summary>
        /// The third swing (index 2) has two hit windows, 0.26–0.35 and 0.36–0.47. Every other
        /// swing has one.
        /// </summary>
        private static readonly float[][] starts = { new[] { 0.15f }, new[] { 0.18f }, new[] { 0.26f, 0.36f }, new[] { 0.24f } };
        private static readonly float[][] ends = { new[] { 0.38f }, new[] { 0.40f }, new[] { 0.35f, 0.47f }, new[] { 0.45f } };
        private static readonly float[] earlyExits = { 0.60f, 0.62f, 0.66f, 0.75f };

        private Vector3 lunge;
        private AirChain chain;

        /// <summary>
        /// The clamp keeps an out-of-range swingIndex from indexing past the four-entry tables. For
        /// example, 5 becomes 3, which counts as the finisher, and -1 becomes 0.
        /// </summary>
        private int step => Mathf.Clamp(swingIndex, 0, 3);
        private bool finisher => step == 3;

        public override void OnEnter()
        {
            if (airborne && isAuthority)
            {
                // Only the authority computes the lunge and fetches the chain. On other copies
                // lunge stays zero and chain stays null, which is why later uses test chain.
                lunge = AirFollow.Lunge(characterBody, GetAimRay(), GetTeam(), 10f, 25f, 2f, 5f);
                chain = AirChain.Get(gameObject);
            }
            hitboxGroupName = "SealStrikeGroup";
            damageType = DamageTypeCombo.GenericPrimary;
            windowStarts = starts[step];
            windowEnds = ends[step];
            // Gives one damage entry per hit window. Step 2 gets two copies of its coefficient,
            // the others one.
            windowDamage = Enumerable.Repeat(CursedSealStaticValues.strikeDamageCoefficients[step], windowStarts.Length).ToArray();
            dark = true;
            current = finisher;
            procCoefficient = 1f;
            pushForce = finisher ? 0f : 300f;
            bonusForce = Vector3.zero;
            baseDuration = CursedSealStaticValues.strikeDurations[step];
            earlyExitPercentTime = earlyExits[step];
            hitStopDuration = finisher ? 0.07f : 0.04f;
            attackRecoil = finisher ? 1f : 0.5f;
            hitHopVelocity = 4f;
            swingSoundString = finisher ? CursedSealSounds.clawBigSwing : CursedSealSounds.clawSwing;
            hitSoundString = "";
            muzzleString = "SwingCenter";
            swingEffectPrefab = null;
            hitEffectPrefab = CursedSealContent.hitSparkEffect;
            impactSound = CursedSealContent.clawHitSound ? CursedSealContent.clawHitSound.index : NetworkSoundEventIndex.Invalid;
            playbackRateParam = "Roll.playbackRate";
            // Every field above is assigned first so the values are in place when the base OnEnter
            // runs.
            base.OnEnter();
            if (!finisher)
            {
                BladeTrail.Stop(gameObject);
            }
            // Grunt on every strike; the fourth (finisher) gets a heavier shout.
            if (finisher)
            {
                StormVoice.Say(gameObject, SasukeVoiceLines.FormFinisher, 0.5f);
            }
            else
            {
                StormVoice.Say(gameObject, SasukeVoiceLines.FormGrunt, 0.3f, exclusive: false);
            }
            if (NetworkServer.active)
            {
                // The slow lasts until the early-exit point. For example, if duration were 0.5 on
                // the first swing, the buff would last 0.5 × 0.60 = 0.3s.
                characterBody.AddTimedBuff(SasukeBuffs.slowedBuff, duration * earlyExitPercentTime);
            }
        }

        protected override void PlayAttackAnimation()
        {
            PlayCrossfade("FullBody, Override", states[step], "Roll.playbackRate", duration, 0.06f);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (airborne)
            {
                // Runs on every instance for airborne strikes, with authority passed in.
                // Non-authority copies pass a zero lunge and a null chain.
                AirHold.Update(isAuthority, characterMotor, lunge, chain, stopwatch, duration, inHitPause);
            }
        }

        protected override void OnHitEnemyAuthority()
        {
            base.OnHitEnemyAuthority();
            if (airborne && chain)
            {
                chain.Struck();
            }
        }

        protected override void ModifyOverlapAttack(OverlapAttack attack)
        {
            base.ModifyOverlapAttack(attack);
            if (finisher)
            {
                // The finisher's force is the flattened facing plus 0.35 up, normalized and
                // scaled. Facing (1,0,0) gives (1,0.35,0)/1.06 ≈ (0.944,0.330,0), about 19° above
                // level.
                Vector3 forward = characterDirection ? characterDirection.forward : transform.forward;
                forward.y = 0f;
                attack.forceVector = (forward.normalized + Vector3.up * 0.35f).normalized * CursedSealStaticValues.strikeFinisherForce;
            }
        }
    }

    /// <summary>
    /// The claw from the air during Wing Fury: four quick hits, with the lunge and hold handled by AirFollow and AirHold.
    /// </summary>
    public class SealAirClaw : MultiBlow, IFormState
    {
        /// <summary>
        /// Four short hit windows, each about a tenth of the state. The damage array below gets
        /// four equal entries.
        /// </summary>
        private static readonly float[] starts = { 0.2f, 0.33f, 0.47f, 0.62f };
        private static readonly float[] ends = { 0.3f, 0.43f, 0.57f, 0.74f };

        private Vector3 lunge;
        private AirChain chain;

        public override void OnEnter()
        {
            if (isAuthority)
            {
                // Authority-only, as in SealStrike, so non-authority copies hand AirHold a zero
                // lunge and a null chain.
                lunge = AirFollow.Lunge(characterBody, GetAimRay(), GetTeam(), 10f, 25f, 2f, 5f);
                chain = AirChain.Get(gameObject);
            }
            hitboxGroupName = "SealAirGroup";
            damageType = DamageTypeCombo.GenericPrimary;
            windowStarts = starts;
            windowEnds = ends;
            windowDamage = Enumerable.Repeat(CursedSealStaticValues.airClawDamageCoefficient, starts.Length).ToArray();
            dark = true;
            current = false;
            procCoefficient = 1f;
            pushForce = 250f;
            bonusForce = Vector3.zero;
            baseDuration = CursedSealStaticValues.airClawDuration;
            earlyExitPercentTime = 0.75f;
            hitStopDuration = 0.03f;
            attackRecoil = 0.4f;
            hitHopVelocity = 6f;
            swingSoundString = CursedSealSounds.clawSwing;
            hitSoundString = "";
            muzzleString = "SwingCenter";
            swingEffectPrefab = null;
            hitEffectPrefab = CursedSealContent.hitSparkEffect;
            impactSound = CursedSealContent.clawHitSound ? CursedSealContent.clawHitSound.index : NetworkSoundEventIndex.Invalid;
            playbackRateParam = "Roll.playbackRate";
            base.OnEnter();
            BladeTrail.Stop(gameObject);
            StormVoice.Say(gameObject, SasukeVoiceLines.FormGrunt, 0.25f, exclusive: false);
        }

        protected override void PlayAttackAnimation()
        {
            PlayCrossfade("FullBody, Override", "SealAirClaw", "Roll.playbackRate", duration, 0.06f);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // Runs unconditionally, unlike SealStrike, because this state is only entered from the
            // air.
            AirHold.Update(isAuthority, characterMotor, lunge, chain, stopwatch, duration, inHitPause);
        }

        protected override void OnHitEnemyAuthority()
        {
            base.OnHitEnemyAuthority();
            if (chain)
            {
                chain.Struck();
            }
        }
    }

    /// <summary>
    /// Seal fire — the second of each Seal pair, answering the claw. One breath from the mouth point, aimed where
    /// the player is looking but always angled downward.
    /// </summary>
    public class SealAirFire : BaseSkillState, IFormState
    {
        /// <summary>
        /// The breath fires at this share of the state's duration. For example, a duration of 0.7s
        /// fires at about 0.2s.
        /// </summary>
        private const float fireShare = 0.2857143f;
        /// <summary>
        /// The aim is used unchanged only when its y is at or below -0.5, which is 30° or more
        /// below horizontal.
        /// </summary>
        private const float minDownward = 0.5f;

        private float duration;
        private bool fired;

        public override void OnEnter()
        {
            base.OnEnter();
            // Attack speed shortens the state. A stat of 2 halves the base duration, and the fire
            // moment moves with it.
            duration = CursedSealStaticValues.airFireDuration / attackSpeedStat;
            PlayCrossfade("FullBody, Override", "SealAirFire", "Roll.playbackRate", duration, 0.05f);
            StormVoice.Say(gameObject, SasukeVoiceLines.FormAirFire, 0.5f);
            StartAimMode(duration + 0.5f, false);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // While airborne on the authority, the fall is capped at 1 unit per second downward.
            // Upward speed is left alone.
            if (isAuthority && characterMotor && !characterMotor.isGrounded)
            {
                Vector3 v = characterMotor.velocity;
                v.y = Mathf.Max(v.y, -1f);
                characterMotor.velocity = v;
            }
            // Fire runs once on every instance; the fired flag stops repeats. Its sound and muzzle
            // effect play locally, and only the authority spawns the projectile.
            if (!fired && fixedAge >= duration * fireShare)
            {
                Fire();
            }
            if (isAuthority && fixedAge >= duration)
            {
                outer.SetNextStateToMain();
            }
        }

        private void Fire()
        {
            fired = true;
            // Local, not a network event.
            Util.PlaySound(SasukeSounds.fireBreath, gameObject);
            if (SasukeAssets.mouthFireEffect)
            {
                EffectManager.SimpleMuzzleFlash(SasukeAssets.mouthFireEffect, gameObject, "MouthPoint", false);
            }
            // Non-authority copies stop here after the local sound and flash, as does any copy
            // when no projectile prefab is set.
            if (!isAuthority || !CursedSealContent.airFireProjectile)
            {
                return;
            }
            Ray aim = GetAimRay();
            Vector3 direction = aim.direction.normalized;
            if (direction.y > -minDownward)
            {
                Vector3 flat = direction;
                flat.y = 0f;
                // If the aim is nearly vertical and has no usable horizontal part, the character's
                // facing is used instead.
                flat = flat.sqrMagnitude > 0.001f ? flat.normalized : (characterDirection ? characterDirection.forward : transform.forward);
                // Adding 1.2 down bends a shallow aim steeply downward. A level aim (0,0,1)
                // becomes (0,-1.2,1)/1.56 ≈ (0,-0.768,0.640), which is below the -0.5 limit.
                direction = (flat + Vector3.down * 1.2f).normalized;
            }
            Transform mouth = FindModelChild("MouthPoint");
            ProjectileManager.instance.FireProjectile(new FireProjectileInfo
            {
                projectilePrefab = CursedSealContent.airFireProjectile,
                position = mouth ? mouth.position : aim.origin,
                rotation = Util.QuaternionSafeLookRotation(direction),
                owner = gameObject,
                damage = CursedSealStaticValues.airFireDamageCoefficient * damageStat,
                force = 1000f,
                crit = RollCrit()
            });
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            // Until the breath leaves, only Skill-level or higher interrupts; after it, anything
            // can.
            return fired ? InterruptPriority.Any : InterruptPriority.Skill;
        }
    }

    /// <summary>Gather — hand out, strike inward, spark, ~0.25s. Cancel skills during so the strike can't buffer in.</summary>
    public class SealChidoriGather : BaseSkillState, IChidoriState, IFormState
    {
        private float duration;

        public override void OnEnter()
        {
            base.OnEnter();
            BladeNature.Set(gameObject, false);
            duration = CursedSealStaticValues.chidoriGatherDuration / attackSpeedStat;
            if (isAuthority)
            {
                // Only the authority cancels the combo, so buffered skill input can't cut into the
                // gather.
                SkillCancel.CancelCombo(gameObject);
            }
            PlayCrossfade("FullBody, Override", isGrounded ? "SealChidoriStart" : "SealAirChidoriStart", "Roll.playbackRate", duration * 1.4f, 0.05f);
            SasukeCast cast = SasukeCast.Get(gameObject);
            // The same SasukeCast holds the lit effect. The rush tests its lightning field and
            // relights it if it is missing.
            cast.Light(GetModelChildLocator(), CursedSealContent.chidoriPrefab, "ChidoriPoint");
            cast.Chirp(Util.PlaySound(CursedSealSounds.chidoriGather, gameObject));
            StormVoice.Say(gameObject, SasukeVoiceLines.Chidori);
            StartAimMode(duration + 1f, false);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // The body turns to where you're aiming while gathering.
            if (characterDirection)
            {
                // Runs on every instance, not just the authority, so each copy turns the body
                // toward the aim.
                characterDirection.moveVector = GetAimRay().direction;
            }
            if (!isAuthority)
            {
                return;
            }
            if (characterMotor)
            {
                characterMotor.moveDirection = Vector3.zero;
                Vector3 v = characterMotor.velocity;
                // Each tick keeps 80% of horizontal speed and caps the fall at 1 unit per second.
                // For example, 10 becomes 8, then 6.4.
                characterMotor.velocity = new Vector3(v.x * 0.8f, Mathf.Max(v.y, -1f), v.z * 0.8f);
            }
            if (fixedAge >= duration)
            {
                outer.SetNextState(new SealChidoriRush());
            }
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.PrioritySkill;
        }
    }

    /// <summary>
    /// The rush along the aim. It bursts on the first enemy ahead, on a wall it meets, or when its time runs out;
    /// aimed down from the air it becomes a longer dive.
    /// </summary>
    public class SealChidoriRush : BaseSkillState, IChidoriState, IFormState
    {
        /// <summary>
        /// Units per second. Per tick it covers speed × fixedDeltaTime, for example 1.2 units at a
        /// 0.02s tick.
        /// </summary>
        private const float speed = 60f;
        private const float hitRadius = 1.6f;
        /// <summary>
        /// Used both as the unground time and as the delay before remotes may treat a grounded dive
        /// as landed, so the takeoff tick isn't mistaken for an impact.
        /// </summary>
        private const float liftOff = 0.1f;
        private const float minimumRecover = 0.12f;

        private Vector3 direction;
        private bool dive;
        private bool burst;
        private float burstAge;

        /// <summary>
        /// A dive may last up to the configured maximum; any other rush bursts after 0.5s.
        /// </summary>
        private float dashDuration => dive ? CursedSealStaticValues.chidoriDiveMaxDuration : 0.5f;

        public override void OnEnter()
        {
            base.OnEnter();
            // Relights the effect if the rush began without it, for example when entered without
            // the gather.
            if (!SasukeCast.Get(gameObject).lightning)
            {
                SasukeCast.Get(gameObject).Light(GetModelChildLocator(), CursedSealContent.chidoriPrefab, "ChidoriPoint");
            }
            if (isAuthority)
            {
                direction = GetAimRay().direction.normalized;
                // A dive needs the body airborne and the aim looking down past the configured
                // minimum angle.
                dive = !isGrounded && AirChain.LookingDown(direction, CursedSealStaticValues.chidoriDiveMinAngle);
                // A grounded rush aimed downward is flattened so it doesn't drive into the floor.
                // An aim straight down falls back to the facing.
                if (isGrounded && direction.y < 0f)
                {
                    direction.y = 0f;
                    direction = direction.sqrMagnitude > 0.001f ? direction.normalized : (characterDirection ? characterDirection.forward : transform.forward);
                }
                // Aiming up by more than 0.1 ungrounds the body so the motor doesn't hold it to
                // the floor.
                if (characterMotor && direction.y > 0.1f)
                {
                    characterMotor.Motor.ForceUnground(liftOff);
                }
                LaunchFlight.Begin(characterBody, true);
            }
            PlayCrossfade("FullBody, Override", "SealChidoriRush", 0.05f);
            Util.PlaySound(CursedSealSounds.chidoriRush, gameObject);
            ModelTilt.Set(gameObject, ModelTilt.PitchOf(direction));
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            // After the burst the rush only waits out recovery. It ends at chidoriRecoverDuration,
            // or after 0.12s if a cancel is requested. Every copy counts burstAge, but only the
            // authority leaves the state.
            if (burst)
            {
                burstAge += Time.fixedDeltaTime;
                if (isAuthority && (burstAge >= CursedSealStaticValues.chidoriRecoverDuration || (burstAge >= minimumRecover && SkillCancel.Requested(skillLocator, inputBank, true))))
                {
                    outer.SetNextStateToMain();
                }
                return;
            }

            if (characterDirection)
            {
                Vector3 flat = direction;
                flat.y = 0f;
                // Near-vertical rushes skip the facing change, since their flat part is too small
                // to normalize reliably.
                if (flat.sqrMagnitude > 0.01f)
                {
                    characterDirection.forward = flat.normalized;
                }
            }
            if (!isAuthority)
            {
                // Remotes play the dive's burst when they see it land.
                if (dive && characterMotor && characterMotor.isGrounded && fixedAge > liftOff)
                {
                    BurstVisuals();
                }
                return;
            }
            if (characterMotor)
            {
                characterMotor.moveDirection = Vector3.zero;
                // The velocity is overwritten every tick, so gravity and input don't bend the
                // rush.
                characterMotor.velocity = direction * speed;
            }
            Vector3 point;
            // Checks run in order: enemy first, then world, then timeout. The timeout burst sits
            // one unit ahead of the body's core along the travel.
            if (EnemyAhead(out point))
            {
                Burst(point);
            }
            else if (TouchesWorld(out point))
            {
                Burst(point);
            }
            else if (fixedAge >= dashDuration)
            {
                Burst(characterBody.corePosition + direction);
            }
        }

        /// <summary>
        /// A sphere at next tick's position along the travel. Only living enemies the attacker's team may hit count.
        /// </summary>
        private bool EnemyAhead(out Vector3 point)
        {
            // Looks where the body will be next tick, so a hit is found before the body passes
            // through.
            float step = speed * Time.fixedDeltaTime;
            Vector3 check = characterBody.corePosition + direction * step;
            TeamIndex team = GetTeam();
            foreach (Collider c in Physics.OverlapSphere(check, hitRadius, LayerIndex.entityPrecise.mask, QueryTriggerInteraction.Collide))
            {
                HurtBox h = c.GetComponent<HurtBox>();
                HealthComponent health = h ? h.healthComponent : null;
                // Skips colliders without a hurtbox, dead targets, the rusher itself, and any
                // target the friendly-fire rules forbid. The first collider that passes decides
                // the burst.
                if (!health || !health.alive || health == healthComponent || !FriendlyFireManager.ShouldDirectHitProceed(health, team))
                {
                    continue;
                }
                // The burst is centred on the target's core when it has a body.
                point = health.body ? health.body.corePosition : h.transform.position;
                return true;
            }
            point = new Vector3();
            return false;
        }

        /// <summary>
        /// A sphere sweep along the same travel against the world. A walkable surface under a grounded, level rush
        /// does not count.
        /// </summary>
        private bool TouchesWorld(out Vector3 point)
        {
            // Sweeps one tick of travel plus 0.5 units of margin, using a 0.5-radius sphere.
            float step = speed * Time.fixedDeltaTime + 0.5f;
            RaycastHit h;
            if (Physics.SphereCast(characterBody.corePosition, 0.5f, direction, out h, step, LayerIndex.world.mask, QueryTriggerInteraction.Ignore)
                && (!characterMotor || !characterMotor.isGrounded || h.normal.y <= 0.7f || direction.y < -0.05f))
            {
                point = h.point;
                return true;
            }
            point = new Vector3();
            return false;
        }

        private void Burst(Vector3 position)
        {
            if (characterMotor)
            {
                // A tenth of the speed is kept after the burst: a 60-unit rush leaves the
                // body moving at 6.
                characterMotor.velocity *= 0.1f;
            }
            // A dive's burst uses the crater radius, and any other burst uses the normal radius.
            float radius = dive ? CursedSealStaticValues.chidoriCraterRadius : CursedSealStaticValues.chidoriBurstRadius;
            DamageTypeCombo dtc = DamageTypeCombo.GenericSecondary;
            // Adds a one-second stun on top of the secondary damage type.
            dtc.damageType |= DamageType.Stun1s;
            BlastAttack hit = new BlastAttack
            {
                attacker = gameObject,
                inflictor = gameObject,
                teamIndex = GetTeam(),
                attackerFiltering = AttackerFiltering.NeverHitSelf,
                position = position,
                radius = radius,
                falloffModel = BlastAttack.FalloffModel.None,
                baseDamage = 11f * damageStat,
                baseForce = 600f,
                bonusForce = Vector3.up * 300f,
                crit = RollCrit(),
                damageType = dtc,
                procCoefficient = 1f
            };
            SasukeDamage.MarkCurrent(hit);
            hit.Fire();
            if (CursedSealContent.chidoriBurstEffect)
            {
                // The effect's scale is set to the blast radius, and it is sent to all clients.
                EffectManager.SpawnEffect(CursedSealContent.chidoriBurstEffect, new EffectData { origin = position, scale = radius }, true);
            }
            if (CursedSealContent.chidoriBurstSound)
            {
                EffectManager.SimpleSoundEffect(CursedSealContent.chidoriBurstSound.index, position, true);
            }
            // The shake reaches three times the blast radius.
            ShakeEmitter.CreateSimpleShakeEmitter(position, new Wave { amplitude = 2.5f, frequency = 25f }, 0.3f, radius * 3f, true);
            // Sets burst, which turns FixedUpdate into the recovery branch from the next tick on.
            BurstVisuals();
        }

        /// <summary>
        /// Plays once, wherever the state first learns the burst happened — the hit's own tick, or
        /// the first FixedUpdate a remote has seen it.
        /// </summary>
        private void BurstVisuals()
        {
            // Guards against playing twice. On a remote, the landing check can trigger again on
            // later ticks.
            if (burst)
            {
                return;
            }
            burst = true;
            PlayCrossfade("FullBody, Override", "SealChidoriEnd", "Roll.playbackRate", 0.8f, 0.04f);
            SasukeCast cast = GetComponent<SasukeCast>();
            if (cast)
            {
                cast.Clear();
            }
            ModelTilt.Set(gameObject, 0f);
        }

        public override void OnExit()
        {
            // Without a burst the rush was interrupted, so the override layer is cleared instead
            // of leaving the rush pose.
            if (!burst)
            {
                PlayCrossfade("FullBody, Override", "BufferEmpty", 0.2f);
            }
            if (characterMotor && isAuthority)
            {
                characterMotor.moveDirection = Vector3.zero;
            }
            ModelTilt.Set(gameObject, 0f);
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            // Before the burst only Death-priority states can interrupt; after it, any state can.
            return burst ? InterruptPriority.Any : InterruptPriority.Death;
        }

        public override void OnSerialize(NetworkWriter writer)
        {
            base.OnSerialize(writer);
            // Remotes need direction to face the body and dive to check for landing. The write
            // order must match OnDeserialize.
            writer.Write(direction);
            writer.Write(dive);
        }
        public override void OnDeserialize(NetworkReader reader)
        {
            base.OnDeserialize(reader);
            direction = reader.ReadVector3();
            dive = reader.ReadBoolean();
        }
    }

    /// <summary>
    /// A wing flap launching the body along the aim, with a damageless push around it and a Wing Fury window after.
    /// </summary>
    public class SealFlap : BaseSkillState, IFormState
    {
        private Vector3 direction;
        private float duration;

        public override void OnEnter()
        {
            base.OnEnter();
            // Fixed at 0.25s and not scaled by attack speed.
            duration = 0.25f;
            if (isAuthority)
            {
                direction = GetAimRay().direction.normalized;
                // From the ground a low aim is lifted into a shallow upward launch.
                if (isGrounded && direction.y < 0.15f)
                {
                    // A low ground aim becomes its flat part plus 0.25 up. Level (0,0,1) gives
                    // (0,0.25,1)/1.031 ≈ (0,0.243,0.970). An aim straight down has a zero flat
                    // part and becomes straight up.
                    direction = (new Vector3(direction.x, 0f, direction.z).normalized + Vector3.up * 0.25f).normalized;
                }
                if (characterMotor)
                {
                    characterMotor.Motor.ForceUnground(0.1f);
                }
                LaunchFlight.Begin(characterBody, true);
                // Authority-only blast with zero damage and zero proc, so it pushes nearby targets
                // without hurting them.
                new BlastAttack
                {
                    attacker = gameObject,
                    inflictor = gameObject,
                    teamIndex = GetTeam(),
                    attackerFiltering = AttackerFiltering.NeverHitSelf,
                    position = characterBody.corePosition,
                    radius = CursedSealStaticValues.flapPushRadius,
                    falloffModel = BlastAttack.FalloffModel.None,
                    baseDamage = 0f,
                    baseForce = CursedSealStaticValues.flapPushForce,
                    crit = false,
                    damageType = DamageTypeCombo.GenericUtility,
                    procCoefficient = 0f
                }.Fire();
            }
            if (NetworkServer.active)
            {
                // Invincible only while the launch lasts. The Wing Fury buff runs for the full
                // window length.
                characterBody.AddTimedBuff(RoR2Content.Buffs.HiddenInvincibility, duration);
                if (CursedSealContent.wingFuryBuff)
                {
                    characterBody.AddTimedBuff(CursedSealContent.wingFuryBuff, CursedSealStaticValues.wingFuryDuration);
                }
            }
            // Called on every instance, so each copy's WingFury stamps its own deadline.
            WingFury.Start(gameObject);
            PlayCrossfade("FullBody, Override", "SealFlap", "Roll.playbackRate", duration * 1.6f, 0.04f);
            Util.PlaySound(CursedSealSounds.flap, gameObject);
            StormVoice.Say(gameObject, SasukeVoiceLines.FormFlap, 0.25f, exclusive: false);
            Afterimage.Spawn(gameObject, new Color(0.55f, 0.3f, 0.9f, 1f), new Color(0.06f, 0.02f, 0.1f, 0.6f), 0.45f);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // Spawned locally with no network send, in roughly the first tick only. Copies without
            // a direction use the transform's forward.
            if (fixedAge <= Time.fixedDeltaTime * 1.5f && CursedSealContent.gustEffect)
            {
                Vector3 d = direction.sqrMagnitude > 0.01f ? direction : transform.forward;
                EffectManager.SpawnEffect(CursedSealContent.gustEffect, new EffectData { origin = characterBody.corePosition, rotation = Util.QuaternionSafeLookRotation(d) }, false);
            }
            if (!isAuthority || !characterMotor)
            {
                return;
            }
            characterMotor.moveDirection = Vector3.zero;
            characterMotor.velocity = direction * CursedSealStaticValues.flapSpeed;
            if (fixedAge >= duration)
            {
                // When the flap ends, 30% of the flap speed is kept as a carry-over.
                characterMotor.velocity = direction * CursedSealStaticValues.flapSpeed * 0.3f;
                outer.SetNextStateToMain();
            }
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.PrioritySkill;
        }

        public override void OnSerialize(NetworkWriter writer)
        {
            base.OnSerialize(writer);
            writer.Write(direction);
        }
        public override void OnDeserialize(NetworkReader reader)
        {
            base.OnDeserialize(reader);
            direction = reader.ReadVector3();
        }
    }

    /// <summary>
    /// Tracks the window after a flap during which the primary alternates air claw and air fire.
    /// </summary>
    public class WingFury : MonoBehaviour
    {
        /// <summary>
        /// The Time.time at which the window closes.
        /// </summary>
        private float until;

        public static void Start(GameObject body)
        {
            WingFury wf = body.GetComponent<WingFury>();
            if (!wf)
            {
                wf = body.AddComponent<WingFury>();
            }
            // A new flap resets the deadline rather than adding to it. For example, two flaps a
            // second apart close the window wingFuryDuration after the second one.
            wf.until = Time.time + CursedSealStaticValues.wingFuryDuration;
        }

        /// <summary>Whether this body is, right now, inside its Wing Fury window while transformed.</summary>
        public static bool Active(GameObject body)
        {
            WingFury wf = body.GetComponent<WingFury>();
            // Also requires the body to be transformed, so time left in the window after the form
            // ends doesn't count.
            return wf && Time.time < wf.until && CursedSealContent.IsTransformed(body.GetComponent<CharacterBody>());
        }
    }
}
