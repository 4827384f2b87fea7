/*
 * The boss's arrival sequence. The boss hides inside a cloud 50 units above its landing point
 * while three lightning bolts strike around that point. At 1.1 s the model appears and the body
 * falls for 0.8 s, speeding up as it goes. On landing it deals a stunning blast, waits, plays a
 * challenge pose with a voice line, and then returns to the main state. The server applies
 * invincibility, effects and damage, and the authority moves the body. OnExit shows the model
 * again and removes the invincibility however the state ends.
 */
using EntityStates;
using KizunaMod;
using RoR2;
using SasukeShippudenMod.Modules;
using UnityEngine;
using UnityEngine.Networking;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Boss
{
    public class BossEntrance : BossState
    {
        /// <summary>
        /// The 0.8 s fall is divided by this value to give the playback duration of "Arrive", about
        /// 2.53 s, so the clip runs on past the landing.
        /// </summary>
        private const float landShare = 0.31578946f;

        /// <summary>
        /// Seconds of fixedAge at which the bolts fire. They must be ascending, because FixedUpdate
        /// consumes them in order.
        /// </summary>
        private static readonly float[] boltTimes = { 0.25f, 0.55f, 0.85f };

        private Vector3 landing;
        private Vector3 clouds;
        private bool falling;
        private bool landed;
        private bool challenged;
        private int bolts;
        private float landedAt;

        public override void OnEnter()
        {
            base.OnEnter();
            landing = BossVfx.Ground(characterBody.footPosition, 3f, 10f);
            // Both points are fixed once on entry; the fall, the bolts and the effects all use
            // them.
            clouds = landing + Vector3.up * 50f;
            if (NetworkServer.active)
            {
                characterBody.AddBuff(RoR2Content.Buffs.HiddenInvincibility);
                // The cloud effect gets a genericFloat 1.5 larger than the mark effect (3.4
                // against 1.9).
                float starts = 1.9f;
                if (SasukeAssets.kirinCloudEffect)
                    EffectManager.SpawnEffect(SasukeAssets.kirinCloudEffect,
                        new EffectData { origin = clouds, scale = 9f, genericFloat = starts + 1.5f }, true);
                if (SasukeAssets.kirinMarkEffect)
                    EffectManager.SpawnEffect(SasukeAssets.kirinMarkEffect,
                        new EffectData { origin = landing, scale = 9f, genericFloat = starts }, true);
            }
            // The model stays hidden until the fall starts in FixedUpdate.
            if (modelLocator && modelLocator.modelTransform) modelLocator.modelTransform.gameObject.SetActive(false);
            if (isAuthority && characterMotor)
            {
                // Ungrounding first keeps the motor from snapping back to the floor once it is
                // placed at the cloud height.
                characterMotor.Motor.ForceUnground(0.2f);
                PlaceFeet(clouds);
            }
            CharacterBody to = NearestPlayer();
            if (to) Face(to.footPosition);
            // Cinematic length is 1.9 s to the landing (1.1 + 0.8), 1.04 s of waiting, the 1.4 s
            // challenge and 0.4 s extra, about 4.74 s in total.
            float clear = 1.9f;
            KizunaBossCinematic.Play(characterBody, KizunaBossCinematic.Kind.Arrival,
                clear + 1.04f + 1.4f + 0.4f);
        }

        /// <summary>
        /// Picks the living player-controlled body whose core is closest to the landing point,
        /// compared by squared distance. Returns null if there is none.
        /// </summary>
        private CharacterBody NearestPlayer()
        {
            CharacterBody nearest = null;
            float best = float.PositiveInfinity;
            foreach (CharacterBody body in CharacterBody.readOnlyInstancesList)
            {
                if (!body.isPlayerControlled || !body.healthComponent || !body.healthComponent.alive) continue;
                float d = (body.corePosition - landing).sqrMagnitude;
                if (d < best) { best = d; nearest = body; }
            }
            return nearest;
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // The loop fires every bolt whose time has passed, even when one tick skips several.
            // The counter also advances on clients so it stays in step.
            while (bolts < boltTimes.Length && fixedAge >= boltTimes[bolts])
            {
                bolts++;
                if (NetworkServer.active)
                {
                    // bolts is already incremented, so the angles are 137, 274 and 411 (51)
                    // degrees, each bolt 6.3 units from the landing point.
                    Vector3 at = landing + Quaternion.Euler(0f, bolts * 137f, 0f) * Vector3.forward * 6.3f;
                    // The top of each bolt is above the cloud, pulled halfway out toward its
                    // ground point.
                    BossVfx.Bolt(BossVfx.Ground(at, 3f, 25f), clouds + (at - landing) * 0.5f, 2.5f);
                    if (SasukeAssets.boltSound)
                        EffectManager.SimpleSoundEffect(SasukeAssets.boltSound.index, at, true);
                }
            }
            if (!falling && fixedAge >= 1.1f)
            {
                falling = true;
                if (modelLocator && modelLocator.modelTransform) modelLocator.modelTransform.gameObject.SetActive(true);
                Play("Arrive", 0.8f / landShare, 0.02f, "BufferEmpty");
                if (NetworkServer.active && SasukeAssets.kirinDragonEffect)
                    EffectManager.SpawnEffect(SasukeAssets.kirinDragonEffect,
                        new EffectData { origin = landing, start = clouds, scale = 9f, genericFloat = 0.8f }, true);
            }
            // Before the fall, the body is pinned at the cloud on every tick.
            if (!falling) { PlaceFeet(clouds); return; }
            if (!landed)
            {
                // Squaring f makes the fall accelerate. At fixedAge 1.5, f = 0.5 and the body is
                // 25% of the way down.
                float f = Mathf.Clamp01((fixedAge - 1.1f) / 0.8f);
                PlaceFeet(Vector3.Lerp(clouds, landing, f * f));
                if (f >= 1f) Land();
                return;
            }
            Hold();
            float held = fixedAge - landedAt;
            float clear = 1.04f;
            if (!challenged && held >= clear)
            {
                challenged = true;
                Play("BossChallenge", 1.4f, 0.15f, "Land");
                Say(SasukeVoiceLines.Intro);
            }
            // The main state resumes 1.04 + 1.4 = 2.44 s after landing.
            if (isAuthority && challenged && held >= clear + 1.4f)
                outer.SetNextStateToMain();
        }

        private void Land()
        {
            landed = true;
            landedAt = fixedAge;
            // Snaps exactly onto the landing point, so any overshoot from the last lerp step is
            // removed.
            PlaceFeet(landing);
            Util.PlaySound(SasukeSounds.kirinStrike, gameObject);
            // Clients only play the sound; damage, effects and shake are server-only.
            if (!NetworkServer.active) return;
            BossStrike.Blast(characterBody, landing, 8f, 1.5f, 2500f, 600f,
                BossStrike.Stunning(RoR2.DamageTypeCombo.Generic), 1f);
            if (SasukeAssets.kirinStrikeEffect)
                EffectManager.SpawnEffect(SasukeAssets.kirinStrikeEffect,
                    new EffectData { origin = landing, start = clouds, scale = 8f }, true);
            BossStrike.Shake(landing, 3f, 0.5f, 80f);
        }

        public override void OnExit()
        {
            KizunaBossCinematic.Stop(characterBody);
            if (modelLocator && modelLocator.modelTransform) modelLocator.modelTransform.gameObject.SetActive(true);
            if (NetworkServer.active && characterBody.HasBuff(RoR2Content.Buffs.HiddenInvincibility))
                characterBody.RemoveBuff(RoR2Content.Buffs.HiddenInvincibility);
            Release(0.2f);
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            // Set above Death so that even death-level interrupts cannot cut the entrance short.
            return InterruptPriority.Death + 2;
        }
    }
}
