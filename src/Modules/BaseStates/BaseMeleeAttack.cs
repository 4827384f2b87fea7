using EntityStates;
using RoR2;
using RoR2.Audio;
using UnityEngine;
using UnityEngine.Networking;

namespace SasukeShippudenMod.Modules.BaseStates
{
    /// <summary>
    /// One melee swing: an overlap attack on a hitbox group, fired inside a window of the swing's
    /// duration, with a short hit pause on each hit. Subclasses set the fields before
    /// base.OnEnter reads them.
    /// </summary>
    public abstract class BaseMeleeAttack : BaseSkillState
    {
        /// <summary>
        /// The step of the combo; remote peers pick their animation by it, so it is sent.
        /// </summary>
        public int swingIndex;

        protected string hitboxGroupName;
        protected DamageTypeCombo damageType;
        protected float damageCoefficient;
        protected float procCoefficient;
        protected float pushForce;
        protected Vector3 bonusForce;
        protected float baseDuration;

        // Fractions of duration: the hit window, and the point where the next step may begin.
        protected float attackStartPercentTime;
        protected float attackEndPercentTime;
        protected float earlyExitPercentTime;

        protected float hitStopDuration;
        protected float attackRecoil;
        protected float hitHopVelocity;

        protected string swingSoundString;
        protected string hitSoundString;
        protected string muzzleString;
        protected string playbackRateParam;
        protected GameObject swingEffectPrefab;
        protected GameObject hitEffectPrefab;
        protected NetworkSoundEventIndex impactSound;

        protected float duration;
        /// <summary>
        /// Time into the swing; it stands still during hit pause, so the pause lengthens the swing.
        /// </summary>
        protected float stopwatch;
        protected bool inHitPause;

        private OverlapAttack attack;
        private Animator animator;
        private bool hasFired;
        private bool hasHopped;
        private float hitPauseTimer;
        private Vector3 storedVelocity;
        private float storedPlaybackRate;

        public override void OnEnter()
        {
            base.OnEnter();
            duration = baseDuration / attackSpeedStat;
            animator = GetModelAnimator();

            attack = new OverlapAttack
            {
                damageType = damageType,
                attacker = gameObject,
                inflictor = gameObject,
                teamIndex = GetTeam(),
                damage = damageCoefficient * damageStat,
                procCoefficient = procCoefficient,
                hitEffectPrefab = hitEffectPrefab,
                forceVector = bonusForce,
                pushAwayForce = pushForce,
                hitBoxGroup = FindHitBoxGroup(hitboxGroupName),
                isCrit = RollCrit(),
                impactSound = impactSound
            };
            ModifyOverlapAttack(attack);

            PlayAttackAnimation();
        }

        protected abstract void PlayAttackAnimation();

        protected virtual void ModifyOverlapAttack(OverlapAttack attack)
        {
        }

        protected virtual void PlaySwingEffect()
        {
            // Every peer plays its own, so it is not sent.
            EffectManager.SimpleMuzzleFlash(swingEffectPrefab, gameObject, muzzleString, false);
        }

        protected virtual void OnHitEnemyAuthority()
        {
            Util.PlaySound(hitSoundString, gameObject);

            // One small hop per swing keeps an airborne attacker up.
            if (!hasHopped)
            {
                hasHopped = true;
                if (characterMotor && !characterMotor.isGrounded && hitHopVelocity > 0f)
                {
                    Vector3 velocity = characterMotor.velocity;
                    velocity.y = Mathf.Max(velocity.y, hitHopVelocity);
                    characterMotor.velocity = velocity;
                }
            }

            if (!inHitPause && hitStopDuration > 0f)
            {
                // The body and the animation freeze; both are given back when the pause ends.
                storedVelocity = characterMotor ? characterMotor.velocity : Vector3.zero;
                if (animator)
                {
                    storedPlaybackRate = animator.GetFloat(playbackRateParam);
                    animator.SetFloat(playbackRateParam, 0f);
                }
                hitPauseTimer = hitStopDuration / attackSpeedStat;
                inHitPause = true;
            }
        }

        private void ExitHitPause()
        {
            inHitPause = false;
            if (characterMotor)
            {
                characterMotor.velocity = storedVelocity;
            }
            if (animator)
            {
                animator.SetFloat(playbackRateParam, storedPlaybackRate);
            }
        }

        private void FireAttack()
        {
            // The swing itself sounds and shows once, however many ticks the window spans.
            if (!hasFired)
            {
                hasFired = true;
                Util.PlayAttackSpeedSound(swingSoundString, gameObject, attackSpeedStat);
                PlaySwingEffect();
                if (isAuthority)
                {
                    AddRecoil(-1f * attackRecoil, -2f * attackRecoil, -0.5f * attackRecoil, 0.5f * attackRecoil);
                }
            }

            if (isAuthority && attack.Fire())
            {
                OnHitEnemyAuthority();
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            if (inHitPause)
            {
                hitPauseTimer -= Time.fixedDeltaTime;
                if (hitPauseTimer > 0f)
                {
                    if (characterMotor)
                    {
                        characterMotor.velocity = Vector3.zero;
                    }
                    return;
                }
                ExitHitPause();
            }

            stopwatch += Time.fixedDeltaTime;

            // A window passed within a single tick still fires once.
            if (stopwatch >= duration * attackStartPercentTime && (stopwatch <= duration * attackEndPercentTime || !hasFired))
            {
                FireAttack();
            }

            if (isAuthority && stopwatch >= duration)
            {
                outer.SetNextStateToMain();
            }
        }

        public override void OnExit()
        {
            if (inHitPause)
            {
                ExitHitPause();
            }
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            // Past the early exit the next step, or anything else, may begin.
            return stopwatch >= duration * earlyExitPercentTime ? InterruptPriority.Any : InterruptPriority.Skill;
        }

        public override void OnSerialize(NetworkWriter writer)
        {
            base.OnSerialize(writer);
            writer.Write(swingIndex);
        }

        public override void OnDeserialize(NetworkReader reader)
        {
            base.OnDeserialize(reader);
            swingIndex = reader.ReadInt32();
        }
    }
}
