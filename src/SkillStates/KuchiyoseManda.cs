/*
 * Runs the summon as two entity states that share one MandaSnake object. KuchiyoseManda coils the
 * snake on entry and pins the body on the authority. Also on the authority, it fires the timed
 * area hits and then hands the snake and a normalized aim direction to MandaRelease. The server
 * grants the invincibility buff on entry and swaps it on exit for a one-second timed one. An exit
 * that never reaches the hand-off passes the flattened facing to ChargeUnlessReleased instead.
 */
using EntityStates;
using RoR2;
using SasukeShippudenMod.Survivors.SasukeShippuden;
using UnityEngine;
using UnityEngine.Networking;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.SkillStates
{
    // The summon: he holds still and invincible through the seals while nearby enemies are hit
    // every half second, then after 2.5s the snake is launched along his aim (MandaRelease.cs).
    public class KuchiyoseManda : BaseSkillState
    {
        public override void OnEnter()
        {
            base.OnEnter();
            if (base.isAuthority)
            {
                SkillCancel.CancelCombo(base.gameObject);
            }
            base.PlayCrossfade("FullBody, Override", "PairStart", "Roll.playbackRate", 0.72f, 0.05f);
            Util.PlaySound("Play_bandit2_shift_exit", base.gameObject);
            SasukeShippudenMod.Modules.StormVoice.Say(base.gameObject, SasukeVoiceLines.Finisher, 0.6f, false);
            // The coil faces the body's facing, or the transform's forward when the body has no
            // CharacterDirection.
            Vector3 aim = base.characterDirection ? base.characterDirection.forward : base.transform.forward;
            this.snake = MandaSnake.Coil(base.characterBody, aim, base.isAuthority);
            // Buffs are granted on the server only; OnExit removes this one again.
            if (NetworkServer.active)
            {
                base.characterBody.AddBuff(RoR2.RoR2Content.Buffs.HiddenInvincibility);
            }
            // The first area hit is due at 0.4 s and each later one 0.5 s after: 0.4, 0.9, 1.4,
            // 1.9 and 2.4. That is normally five before the 2.5 s hand-off. At most one fires per
            // tick, even when a tick passes two due times.
            this.nextPush = 0.4f;
        }
        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // The authority moves the body, so velocity and input direction are zeroed there every
            // tick to keep him from drifting or being steered during the seals.
            if (base.isAuthority && base.characterMotor)
            {
                base.characterMotor.velocity = Vector3.zero;
                base.characterMotor.moveDirection = Vector3.zero;
            }
            // This runs on every copy, before the authority check, so each client leaves the pair
            // animation at 0.55 s. The flag limits the crossfade to one call.
            if (!this.stood && base.fixedAge >= KuchiyoseManda.slapTime)
            {
                this.stood = true;
                base.PlayCrossfade("FullBody, Override", "BufferEmpty", 0.3f);
            }
            if (!base.isAuthority)
            {
                return;
            }
            if (base.fixedAge >= this.nextPush)
            {
                this.nextPush += 0.5f;
                this.Push();
            }
            if (base.fixedAge >= 2.5f)
            {
                // Set before the state change so OnExit knows the snake was handed over and skips
                // ChargeUnlessReleased.
                this.released = true;
                // An aim ray with squared length of 0.01 or less falls back to the transform's
                // forward.
                Vector3 toss = base.GetAimRay().direction;
                this.outer.SetNextState(new MandaRelease
                {
                    direction = toss.sqrMagnitude > 0.01f ? toss.normalized : base.transform.forward,
                    snake = this.snake
                });
            }
        }
        // Hits everyone around him but himself.
        void Push()
        {
            // Each firing is centred on the body's core at that moment. Falloff is off, so targets
            // anywhere in the 6 m sphere take the full 1x damage, plus 2400 radial force and an
            // extra 400 upward.
            new BlastAttack
            {
                radius = KuchiyoseManda.swallowRadius,
                position = base.characterBody.corePosition,
                baseDamage = 1f * base.damageStat,
                baseForce = KuchiyoseManda.swallowForce,
                bonusForce = Vector3.up * KuchiyoseManda.swallowLift,
                crit = base.RollCrit(),
                damageType = DamageTypeCombo.GenericUtility,
                falloffModel = RoR2.BlastAttack.FalloffModel.None,
                procCoefficient = 0.5f,
                attacker = base.gameObject,
                inflictor = base.gameObject,
                teamIndex = base.GetTeam(),
                attackerFiltering = AttackerFiltering.NeverHitSelf
            }.Fire();
        }
        public override void OnExit()
        {
            if (NetworkServer.active)
            {
                // Removal is only attempted when the buff is present. The 1 s timed buff that
                // follows keeps him invincible briefly after leaving, whatever ended the state.
                if (base.characterBody.HasBuff(RoR2.RoR2Content.Buffs.HiddenInvincibility))
                {
                    base.characterBody.RemoveBuff(RoR2.RoR2Content.Buffs.HiddenInvincibility);
                }
                base.characterBody.AddTimedBuff(RoR2.RoR2Content.Buffs.HiddenInvincibility, KuchiyoseManda.releaseInvincibility);
            }
            // released is only ever set on the authority, so on other copies this branch runs
            // whenever a snake exists.
            if (!this.released && this.snake)
            {
                this.snake.ChargeUnlessReleased(KuchiyoseManda.Level(base.characterDirection ? base.characterDirection.forward : base.transform.forward)); // interrupted before the launch: the snake still charges
            }
            base.OnExit();
        }
        /// <summary>
        /// Drops the vertical part and renormalizes. A direction with no horizontal part falls back
        /// to world forward: straight up (0,1,0) flattens to (0,0,0) and yields Vector3.forward.
        /// </summary>
        private static Vector3 Level(Vector3 v)
        {
            v.y = 0f;
            return v.sqrMagnitude > 0.0001f ? v.normalized : Vector3.forward;
        }

        /// <summary>
        /// Only Death-priority interrupts can end the summon early.
        /// </summary>
        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Death;
        }

        /// <summary>
        /// Seconds into the state at which the pose crossfades to BufferEmpty.
        /// </summary>
        private const float slapTime = 0.55f;

        private const float releaseInvincibility = 1f;

        private const float swallowRadius = 6f;

        private const float swallowForce = 2400f;

        private const float swallowLift = 400f;
        private MandaSnake snake;
        private float nextPush;
        private bool released;
        private bool stood;
    }
}
