using EntityStates;
using RoR2;
using RoR2.Projectile;
using SasukeShippudenMod.Modules;
using UnityEngine;
using UnityEngine.Networking;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.SkillStates
{
    /// <summary>
    /// One breath of fire after the hand seals, played over the full body. Partway through
    /// the pose the flame leaves the mouth, aimed from the mouth at whatever the crosshair
    /// is on.
    /// </summary>
    public abstract class FireBreath : BaseSkillState
    {
        /// <summary>Far enough that the release point is where the camera is pointing at all.</summary>
        private const float aimDistance = 1000f;

        protected float duration;

        /// <summary>How far into the pose the flame leaves the mouth.</summary>
        protected float fireShare;

        protected string animation;
        protected string sound;
        protected GameObject projectile;
        protected float damageCoefficient;
        protected float force;

        private bool fired;

        public override void OnEnter()
        {
            // Subclasses must fill duration, animation and the rest before calling this; the
            // crossfade and buff read them.
            base.OnEnter();
            // Its own clip, played over the full body, replacing the seals.
            PlayCrossfade("FullBody, Override", animation, "Roll.playbackRate", duration, 0.05f);
            StartAimMode(duration + 0.5f, false);

            if (NetworkServer.active)
            {
                // The buff lasts the wind-up plus 30% of the pose, capped at the whole. For the
                // small fireball: 0.55 × 0.5 = 0.275s.
                characterBody.AddTimedBuff(SasukeBuffs.breathingBuff, duration * Mathf.Min(1f, fireShare + 0.3f));
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            // Fire runs on every instance for sound, flash and shake; only authority launches the
            // projectile.
            if (!fired && fixedAge >= duration * fireShare)
            {
                Fire();
            }

            // Only authority advances the state machine.
            if (isAuthority && fixedAge >= duration)
            {
                outer.SetNextStateToMain();
            }
        }

        private void Fire()
        {
            fired = true;

            Util.PlaySound(sound, gameObject);

            if (SasukeAssets.mouthFireEffect)
            {
                EffectManager.SimpleMuzzleFlash(SasukeAssets.mouthFireEffect, gameObject, "MouthPoint", false);
            }

            ShakeEmitter.CreateSimpleShakeEmitter(characterBody.corePosition, new Wave
            {
                amplitude = 1.2f,
                frequency = 20f,
                cycleOffset = 0f
            }, 0.2f, 12f, true);

            OnFire();

            // No projectile is launched if the prefab is missing, but the flash and shake still
            // play.
            if (!isAuthority || !projectile)
            {
                return;
            }

            Ray aimRay = GetAimRay();
            Transform mouth = FindModelChild("MouthPoint");
            Vector3 origin = mouth ? mouth.position : aimRay.origin;
            Vector3 target = Components.Targets.AimPoint(gameObject, aimRay, aimDistance);
            // Aiming from the mouth at the crosshair's point keeps the offset mouth on target.
            Vector3 way = (target - origin).normalized;

            ProjectileManager.instance.FireProjectile(new FireProjectileInfo
            {
                projectilePrefab = projectile,
                position = origin,
                rotation = Util.QuaternionSafeLookRotation(way),
                owner = gameObject,
                damage = damageCoefficient * damageStat,
                force = force,
                crit = RollCrit()
            });
        }

        protected virtual void OnFire()
        {
        }

        public override void OnExit()
        {
            // Don't let the model keep holding the last pose after the state ends early.
            if (fixedAge < duration)
            {
                PlayCrossfade("FullBody, Override", "BufferEmpty", 0.15f);
            }

            base.OnExit();
        }

        public override EntityStates.InterruptPriority GetMinimumInterruptPriority()
        {
            // Once the flame is out, anything may cut the pose short.
            return fired ? EntityStates.InterruptPriority.Any : EntityStates.InterruptPriority.PrioritySkill;
        }
    }
}
