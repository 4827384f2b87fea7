/*
 * Runs a three-swipe melee attack. On entering, it turns toward the target and starts the clip.
 * Each fixed tick then holds him in place, re-paces the clip once at 0.55 s, and fires any swipes
 * that have come due on a schedule built from the clip constants. Swipe sounds play on every peer,
 * while hit checks and knockback run only on the server. Only the authority hands control back to
 * the main state.
 */
using KinematicCharacterController;
using RoR2;
using RoR2.Orbs;
using SasukeShippudenMod.Modules;
using SasukeShippudenMod.Survivors.SasukeShippuden.CursedSeal;
using UnityEngine;
using UnityEngine.Networking;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Boss
{
    // Three claw swipes in front of him, spaced as the clip times them (firstSwipe / lastSwipe);
    // the last one knocks harder and down.
    public class BossClaws : BossState
    {
        const float firstSwipe = 0.22222222f;
        const float lastSwipe = 0.7777778f;

        int swipes;
        bool paced;

        public override void OnEnter()
        {
            base.OnEnter();
            CharacterBody target = TargetBody;
            if (target)
            {
                Face(target.corePosition);
            }
            Play("SealAirClaw", 2.475f);
            StormVoice.Say(gameObject, SasukeVoiceLines.FormGrunt, 0.6f, false);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            Hold();

            if (!paced && fixedAge >= 0.55f)
            {
                paced = true;
                Pace("SealAirClaw", 1.1f);
            }

            // Swipe n (counting from 0) is due at 0.55 + 1.1 × n × (lastSwipe − firstSwipe) / 2,
            // which gives about 0.55 s, 0.856 s and 1.161 s. A while rather than an if lets one
            // late tick fire every overdue swipe.
            while (swipes < 3 && fixedAge >= 0.55f + 1.1f * (swipes * (lastSwipe - firstSwipe) / 2f))
            {
                swipes++;
                Util.PlaySound(swipes == 3 ? CursedSealSounds.clawBigSwing : CursedSealSounds.clawSwing, gameObject);
                Swipe(swipes == 3);
            }

            // With these constants the state ends at 0.55 + 0.856 + 0.7, about 2.11 s after
            // entering.
            if (isAuthority && fixedAge >= 0.55f + 1.1f * lastSwipe + 0.7f)
            {
                outer.SetNextStateToMain();
            }
        }

        void Swipe(bool last)
        {
            if (!NetworkServer.active)
            {
                return;
            }
            Vector3 core = characterBody.corePosition;
            Vector3 forward = Forward;
            float reach = 9f + characterBody.radius;
            int hits = BossStrike.Hit(characterBody, (CharacterBody body) =>
            {
                Vector3 to = body.corePosition - core;
                // The range check compares squared distances, so no square root is needed. It adds
                // the victim's radius to the reach, so a large body is caught at its edge rather
                // than at its centre.
                if (to.sqrMagnitude > (reach + body.radius) * (reach + body.radius))
                {
                    return false;
                }
                // anyone right on top of him always counts, whatever the facing
                return to.sqrMagnitude < 3f * 3f || Vector3.Angle(forward, BossStrike.Flat(to)) < 80f;
            }, 1.3f, (CharacterBody body) => forward * (last ? 2400f : 500f) + Vector3.down * (last ? 800 : 0), DamageTypeCombo.Generic, 1f, null, CursedSealContent.hitSparkEffect);
            if (hits > 0 && CursedSealContent.clawHitSound)
            {
                EffectManager.SimpleSoundEffect(CursedSealContent.clawHitSound.index, core, true);
            }
        }

        public override void OnExit()
        {
            Release(0.15f);
            base.OnExit();
        }

        public override EntityStates.InterruptPriority GetMinimumInterruptPriority()
        {
            return EntityStates.InterruptPriority.PrioritySkill;
        }
    }
}
