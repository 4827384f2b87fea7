/*
 * A leap to a given destination along a KizunaLeap arc, followed by an impact blast. The landing
 * spot is shifted next to the ground under the destination, and a warning circle shows there for
 * the flight time. Each tick places the feet on the arc by normalized progress and switches to the
 * fall animation. When progress reaches 1, Land deals damage on the server. The body then holds
 * for 1.1 s before the authority returns to the main state.
 */
using EntityStates;
using KizunaMod;
using RoR2;
using SasukeShippudenMod.Modules;
using UnityEngine;
using UnityEngine.Networking;
using BladeCurrent = SasukeShippudenMod.Survivors.SasukeShippuden.Components.BladeCurrent;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Boss
{
    public class BossLeap : BossState
    {
        /// <summary>
        /// Must be set by whoever creates the state. It is synced to other peers through
        /// OnSerialize.
        /// </summary>
        public Vector3 destination;

        private Vector3 to;
        private KizunaLeap leap;
        private float duration;
        private bool landed;
        private bool falling;
        private float landedAt;

        public override void OnEnter()
        {
            base.OnEnter();
            // Short moves the landing to a grounded spot along the approach line, away from the
            // exact target point.
            to = Short(characterBody.footPosition, BossVfx.Ground(destination, 6f, 30f));
            leap = KizunaLeap.Plan(characterBody.footPosition, to, 32f, 0.9f, 2.6f, -1f);
            duration = leap.Duration;
            Face(to);
            Play("DiveStart", 0.45f, 0.05f, "BufferEmpty");
            Util.PlaySound("Play_acrid_shift_jump", gameObject);
            Say(SasukeVoiceLines.Dive, false);
            // The extra 0.6 s covers the impact and part of the hold after landing.
            BladeCurrent.Keep(gameObject, duration + 0.6f);
            if (NetworkServer.active)
            {
                BossVfx.Warn(BossVfx.Shape.Circle, to, Vector3.forward, 7f, duration, BossVfx.blue, 0f, null, 0f);
            }
            if (isAuthority && characterMotor) characterMotor.Motor.ForceUnground(0.2f);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (landed)
            {
                Hold();
                if (isAuthority && fixedAge - landedAt >= 1.1f) outer.SetNextStateToMain();
                return;
            }
            float f = Mathf.Clamp01(fixedAge / duration);
            PlaceFeet(leap.At(f));
            // The fall pose starts when the arc begins descending, or after 0.45 s, the length
            // given to DiveStart, whichever comes first.
            if (!falling && (leap.Falling(f) || fixedAge > 0.45f))
            {
                falling = true;
                Play("DiveFall", 1f, 0.12f, "BufferEmpty");
            }
            if (f >= 1f) Land();
        }

        private void Land()
        {
            landed = true;
            landedAt = fixedAge;
            // Snaps exactly onto to so the body ends on the planned spot.
            PlaceFeet(to);
            Play("DiveLand", 0.7f, 0.04f, "BufferEmpty");
            Util.PlaySound(SasukeSounds.kusanagiSwing, gameObject);
            if (!NetworkServer.active) return;
            BossStrike.Blast(characterBody, to, 7f, 4f, 1800f, 400f, RoR2.DamageTypeCombo.Generic, 1f);
            BossVfx.Bolt(to, to + Vector3.up * 30f, 3f);
            if (SasukeAssets.chidoriBurstEffect)
                EffectManager.SpawnEffect(SasukeAssets.chidoriBurstEffect, new EffectData { origin = to, scale = 4.2f }, true);
            BossStrike.Shake(to, 2f, 0.3f, 50f);
        }

        public override void OnExit()
        {
            Release(0.15f);
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Death;
        }

        /// <summary>
        /// The write order must match OnDeserialize: base fields first, then destination.
        /// </summary>
        public override void OnSerialize(NetworkWriter writer)
        {
            base.OnSerialize(writer);
            writer.Write(destination);
        }

        public override void OnDeserialize(NetworkReader reader)
        {
            base.OnDeserialize(reader);
            destination = reader.ReadVector3();
        }
    }
}
