// Stand-in for the KizunaMod framework's KizunaPart: one character's half of a bond as a body state, not the real framework.
using System.Collections.Generic;
using EntityStates;
using RoR2;
using UnityEngine;

namespace KizunaMod
{
    /// <summary>
    /// One character's half of a two-character combo, run on its body's "Body" machine.
    /// Kizuna.Begin fills combo, target, forward, right and partner before OnEnter; combo is null
    /// when the state was entered without a live combo, and then the part ends at once.
    /// </summary>
    public abstract partial class KizunaPart : BaseState
    {
        public KizunaCombo combo;
        /// <summary>The combo's focus point, on the ground under the enemy.</summary>
        public Vector3 target;
        /// <summary>The frame's level axes: forward from the stand side through the target, right across it.</summary>
        public Vector3 forward;
        public Vector3 right;
        public CharacterBody partner;

        // The keys Passed has already reported.
        private readonly HashSet<string> passed = new HashSet<string>();

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // The part ends when the combo's time is up.
            if (isAuthority && (combo == null || fixedAge >= combo.duration))
            {
                outer.SetNextStateToMain();
            }
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            // Only death cuts a bond short, so both halves stay in step.
            return InterruptPriority.Death;
        }

        /// <summary>A point in the combo frame: across, along and above the target.</summary>
        protected Vector3 Frame(float side, float along, float up = 0f)
        {
            return target + right * side + forward * along + Vector3.up * up;
        }

        /// <summary>Puts the body's feet on the spot and returns where they are now.</summary>
        protected Vector3 Appear(Vector3 spot)
        {
            TeleportHelper.TeleportBody(characterBody, spot);
            if (characterMotor)
            {
                characterMotor.velocity = Vector3.zero;
            }
            return characterBody.footPosition;
        }

        /// <summary>Keeps the body where it is this step: no motion, no fall.</summary>
        protected void Hold()
        {
            if (!characterMotor)
            {
                return;
            }
            characterMotor.velocity = Vector3.zero;
            characterMotor.moveDirection = Vector3.zero;
        }

        /// <summary>Turns the body to face the direction, levelled.</summary>
        protected void Face(Vector3 direction)
        {
            direction.y = 0f;
            if (characterDirection && direction.sqrMagnitude > 0.0001f)
            {
                characterDirection.forward = direction.normalized;
            }
        }

        /// <summary>True on the one step at which fixedAge first reaches combo[key].</summary>
        protected bool Passed(string key)
        {
            return combo != null && fixedAge >= combo[key] && passed.Add(key);
        }

        /// <summary>
        /// The combo's final blast from this body, not yet fired: at the target, with the combo's
        /// radius and damage coefficient, this body's team and a crit rolled now.
        /// </summary>
        protected BlastAttack FinalBlast(DamageTypeCombo damageType)
        {
            return new BlastAttack
            {
                attacker = gameObject,
                inflictor = gameObject,
                teamIndex = GetTeam(),
                attackerFiltering = AttackerFiltering.NeverHitSelf,
                position = target,
                radius = combo.radius,
                baseDamage = damageStat * combo.damage,
                crit = RollCrit(),
                procCoefficient = 1f,
                falloffModel = BlastAttack.FalloffModel.None,
                damageType = damageType,
            };
        }

        /// <summary>Follows a moving point, at up to maxSpeed per second.</summary>
        protected void Track(Vector3 point, float maxSpeed)
        {
            if (characterMotor && point.y > characterBody.footPosition.y)
            {
                // A grounded motor would snap back down instead of rising.
                characterMotor.Motor.ForceUnground(0.1f);
            }
            MoveToward(point, maxSpeed);
        }

        /// <summary>Moves the body toward the point at the speed, stopping on it rather than past it.</summary>
        protected void MoveToward(Vector3 point, float speed)
        {
            if (!characterMotor)
            {
                return;
            }
            Vector3 step = (point - characterBody.footPosition) / Time.fixedDeltaTime;
            characterMotor.velocity = step.magnitude > speed ? step.normalized * speed : step;
        }

        /// <summary>A point on the arc from one spot to another at progress t (0 to 1), peaking height above the line.</summary>
        protected static Vector3 Arc(Vector3 from, Vector3 to, float t, float height)
        {
            t = Mathf.Clamp01(t);
            return Vector3.Lerp(from, to, t) + Vector3.up * (4f * height * t * (1f - t));
        }

        /// <summary>A named child of the partner's model, or null.</summary>
        protected Transform PartnerChild(string childName)
        {
            if (!partner || !partner.modelLocator || !partner.modelLocator.modelTransform)
            {
                return null;
            }
            ChildLocator children = partner.modelLocator.modelTransform.GetComponent<ChildLocator>();
            return children ? children.FindChild(childName) : null;
        }

        /// <summary>The partner's core, or the fallback without a partner.</summary>
        protected Vector3 PartnerCore(Vector3 fallback)
        {
            return partner ? partner.corePosition : fallback;
        }
    }
}
