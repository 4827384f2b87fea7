/*
 * Shares one timed breath attack between two fire jutsu: each subclass sets duration, fire
 * fraction, animation, sound, projectile, damage and force, and then calls base OnEnter, which
 * uses those fields. At `duration * fireShare` every copy plays the sound, mouth flash and shake
 * plus the subclass's OnFire extra, and only the authority launches the projectile. The state
 * returns to main when `duration` ends, and once the breath has fired it can be interrupted by
 * anything.
 */
using EntityStates;
using RoR2;
using SasukeShippudenMod.Modules;
using SasukeShippudenMod.Survivors.SasukeShippuden.Components;
using UnityEngine;
using UnityEngine.Networking;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.SkillStates
{
    /// <summary>
    /// Subclasses must assign the protected fields before calling base OnEnter; otherwise the
    /// crossfade and buff use zero duration.
    /// </summary>
    public abstract class FireBreath : BaseSkillState
    {
        //Both breaths fire their projectile from the mouth part way through
        //the animation.

        protected float duration;
        protected float fireShare;
        protected string animation;
        protected string sound;
        protected GameObject projectile;
        protected float damageCoefficient;
        protected float force;

        const float aimDistance = 1000f;

        private bool fired;

        public override void OnEnter()
        {
            base.OnEnter();
            PlayCrossfade("FullBody, Override", animation, "Roll.playbackRate", duration, 0.05f);
            StartAimMode(duration + 0.5f, false);
            if (NetworkServer.active)
            {
                // The buff lasts the fire fraction plus 0.3 of the duration, capped at the full
                // duration. With the small fireball at attack speed 1, that is 0.5 × 0.55 = 0.275
                // s.
                characterBody.AddTimedBuff(SasukeBuffs.breathingBuff, duration * Mathf.Min(1f, fireShare + 0.3f));
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // `fired` ensures one breath per state, even if several ticks fall past the fire time.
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
            Util.PlaySound(sound, gameObject);
            if (SasukeAssets.mouthFireEffect)
            {
                EffectManager.SimpleMuzzleFlash(SasukeAssets.mouthFireEffect, gameObject, "MouthPoint", false);
            }
            ShakeEmitter.CreateSimpleShakeEmitter(characterBody.corePosition, new Wave { amplitude = 1.2f, frequency = 20f, cycleOffset = 0f }, 0.2f, 12f, true);
            OnFire();
            // Sound and effects play on every copy; without authority or a projectile prefab,
            // nothing is launched.
            if (!isAuthority || !projectile)
            {
                return;
            }
            Ray aim = GetAimRay();
            Transform mouth = FindModelChild("MouthPoint");
            Vector3 origin = mouth ? mouth.position : aim.origin;
            // The projectile starts at the mouth but is rotated toward the point found along the
            // aim ray, so it heads to where the crosshair points, not parallel to the camera ray.
            Vector3 point = Targets.AimPoint(gameObject, aim, aimDistance);
            RoR2.Projectile.ProjectileManager.instance.FireProjectile(new RoR2.Projectile.FireProjectileInfo
            {
                projectilePrefab = projectile,
                position = origin,
                rotation = Util.QuaternionSafeLookRotation(point - origin),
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
            // A state cut short before its duration blends out of the breath animation; a state
            // that runs to the end leaves it to finish.
            if (fixedAge < duration)
            {
                PlayCrossfade("FullBody, Override", "BufferEmpty", 0.15f);
            }
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return fired ? InterruptPriority.Any : InterruptPriority.PrioritySkill;
        }
    }

    public class KatonFireball : FireBreath
    {
        public override void OnEnter()
        {
            // At attack speed 1 the small fireball comes out at 0.5 × 0.25 = 0.125 s; at attack
            // speed 2 it comes out at 0.0625 s.
            duration = 0.5f / attackSpeedStat;
            fireShare = 0.25f;
            animation = "KatonFireball";
            sound = SasukeSounds.fireBreath;
            projectile = SasukeAssets.fireballProjectile;
            damageCoefficient = 5f;
            force = 1500f;
            base.OnEnter();
            StormVoice.Say(gameObject, SasukeVoiceLines.Katon, 0.5f, true);
        }
    }

    public class KatonGreatFireball : FireBreath
    {
        public override void OnEnter()
        {
            // At attack speed 1 the great fireball comes out at 0.7 × 0.28 = 0.196 s, with 8×
            // damage and no push force.
            duration = 0.7f / attackSpeedStat;
            fireShare = 0.28f;
            animation = "KatonDragon";
            sound = SasukeSounds.fireBreath;
            projectile = SasukeAssets.greatFireballProjectile;
            damageCoefficient = 8f;
            force = 0f;
            base.OnEnter();
            StormVoice.Say(gameObject, SasukeVoiceLines.Katon, 1f, true);
        }

        protected override void OnFire()
        {
            Util.PlaySound(SasukeSounds.dragonRoar, gameObject);
            ShakeEmitter.CreateSimpleShakeEmitter(characterBody.corePosition, new Wave { amplitude = 2f, frequency = 18f, cycleOffset = 0f }, 0.35f, 20f, true);
        }
    }
}
