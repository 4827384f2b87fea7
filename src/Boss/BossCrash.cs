/*
 * Drives the crash by fixedAge in three phases. First a 0.7 s fall from the entry position to the
 * ground point found beneath it, then lying pinned there until 4.7 s, then a 0.8 s rise of 3.5
 * units, after which authority returns to main. Land and Rise each run once, guarded by the landed
 * and rising flags. The server sets the down flag on entry and clears it in Rise and again in
 * OnExit. Unfreeze is repeated in OnExit too, so an interruption never leaves him down or frozen.
 */
using EntityStates;
using RoR2;
using SasukeShippudenMod.Survivors.SasukeShippuden.CursedSeal;
using UnityEngine;
using UnityEngine.Networking;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Boss {
    // The wings' crash: he drops onto the ground below him, lies there with the clip held, then rises a
    // few units and goes back to his main state. Flagged as down until he rises.
    public class BossCrash : BossState {
        /// <summary>
        /// Land divides settle by this, clamped to 0.05–0.99, for the lying clip's Play call: with
        /// 0.5 that is 0.25 / 0.5 = 0.5.
        /// </summary>
        internal static float lieShare = 0.5f;
        internal static string lieTake = "Land";
        private const float settle = 0.25f; // how long the lying clip runs before it is held
        private Vector3 from, ground;
        private bool landed, held, rising;
        /// <summary>
        /// fixedAge at Land and Rise, so the settle wait and the rise progress count from those
        /// moments.
        /// </summary>
        private float landedAt, riseAt;

        public override void OnEnter() {
            base.OnEnter();
            from = characterBody.footPosition;
            // Fixed once on entry; the fall, lying and rise all measure from this point.
            ground = BossVfx.Ground(from, 2f, 200f);
            Play("BossSealDown", 0.91f, 0.05f, "Land");
            Say(SasukeVoiceLines.FormHurt, true);
            Util.PlaySound(CursedSealSounds.flap, gameObject);
            if (NetworkServer.active) SasukeBossMechanics.SetDown(characterBody, true);
        }

        public override void FixedUpdate() {
            base.FixedUpdate();
            if (!landed) {
                // Squaring t makes the fall speed up: at 0.35 s, t = 0.5 but he has covered only
                // 0.25 of the way.
                float t = Mathf.Clamp01(fixedAge / 0.7f);
                PlaceFeet(Vector3.Lerp(from, ground, t * t));
                // Land fires on the tick t reaches 1; the return skips the lying branch until the
                // next tick.
                if (t >= 1f) Land();
                return;
            }
            if (!rising) {
                PlaceFeet(ground);
                // Freezes the clip once, 0.25 s after landing, by dropping its rate to 0.0001.
                if (!held && fixedAge - landedAt >= settle) {
                    held = true;
                    Animator animator = GetModelAnimator();
                    if (animator) animator.SetFloat("Roll.playbackRate", 0.0001f);
                }
                // 4.7 is total state age, so he lies for about 4 s after the 0.7 s fall.
                if (fixedAge >= 4.7f) Rise();
                return;
            }
            float rise = Mathf.Clamp01((fixedAge - riseAt) / 0.8f);
            PlaceFeet(Ease(ground, ground + Vector3.up * 3.5f, rise));
            // Only authority changes state; other peers just follow the motion.
            if (isAuthority && rise >= 1f) outer.SetNextStateToMain();
        }

        private void Land() {
            landed = true;
            landedAt = fixedAge;
            Play(lieTake, settle / Mathf.Clamp(lieShare, 0.05f, 0.99f), 0.06f, "Land");
            Util.PlaySound(CursedSealSounds.burst, gameObject);
            // Sounds play on every peer; the effects and the shake come from the server only.
            if (!NetworkServer.active) return;
            if (CursedSealContent.burstEffect) EffectManager.SpawnEffect(CursedSealContent.burstEffect, new EffectData { origin = ground + Vector3.up, scale = 6f }, true);
            // Six gusts, 60° apart around the vertical, make a full ring.
            if (CursedSealContent.gustEffect) for (int ray = 0; ray < 6; ray++) EffectManager.SpawnEffect(CursedSealContent.gustEffect, new EffectData { origin = ground + Vector3.up, rotation = Quaternion.Euler(0f, ray * 60f, 0f), scale = 3f }, true);
            BossStrike.Shake(ground, 3f, 0.5f, 80f);
        }

        private void Rise() {
            rising = true;
            riseAt = fixedAge;
            Unfreeze();
            Release(0.2f);
            Util.PlaySound(CursedSealSounds.flap, gameObject);
            Say(SasukeVoiceLines.FormFlap, false);
            if (NetworkServer.active) SasukeBossMechanics.SetDown(characterBody, false);
            if (isAuthority && characterMotor) characterMotor.Motor.ForceUnground(0.3f); // lets him leave the ground as he rises
        }

        // Puts the held clip back to normal speed so whatever state comes next doesn't start frozen.
        private void Unfreeze() {
            Animator animator = GetModelAnimator();
            if (animator) animator.SetFloat("Roll.playbackRate", 1f);
        }

        public override void OnExit() {
            // Repeats Rise's cleanup for the case where the state is left before he rises.
            if (NetworkServer.active) SasukeBossMechanics.SetDown(characterBody, false);
            Unfreeze();
            Release(0.2f);
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Death;
    }
}
