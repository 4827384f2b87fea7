/*
 * Runs one blow of a four-step grounded sword combo. Hit windows, damage, duration, exit point and
 * hitbox group come from tables indexed by the base swingIndex, clamped to 0–3. After the base
 * state starts, the server slows the body until the early exit. On the authority, FixedUpdate then
 * pushes the body forward by that step's stride over the opening of the blow.
 */
using System.Linq;
using EntityStates;
using SasukeShippudenMod.Modules;
using UnityEngine;
using UnityEngine.Networking;
using RoR2;
using RoR2.Audio;
using SasukeShippudenMod.Survivors.SasukeShippuden;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.SkillStates
{
    /// <summary>
    /// Kusanagi 1-4: the four-blow sword cycle.
    /// </summary>
    public class Kusanagi : MultiBlow
    {
        static readonly string[] states =
            { "Kusanagi1", "Kusanagi2", "Kusanagi3", "Kusanagi4" };
        static readonly float[][] starts =
        {
            new[] { 0.02f },
            new[] { 0.10f, 0.40f },
            new[] { 0.06f, 0.26f, 0.55f },
            new[] { 0.40f }
        };
        static readonly float[][] ends =
        {
            new[] { 0.30f },
            new[] { 0.27f, 0.56f },
            new[] { 0.16f, 0.39f, 0.77f },
            new[] { 0.66f }
        };
        static readonly float[] earlyExits =
            { 0.55f, 0.62f, 0.80f, 0.75f };
        static readonly bool?[][] cuts =
        {
            new bool?[] { null },
            new bool?[] { true, true },
            new bool?[] { false, false, true },
            new bool?[] { true }
        };

        float stepped;

        /// <summary>
        /// A swingIndex past 3 reuses the fourth row instead of indexing past the tables.
        /// </summary>
        int step => Mathf.Clamp(swingIndex, 0, states.Length - 1);

        public override void OnEnter()
        {
            // Only the first blow uses KusanagiGroup; the other three share the wide group.
            hitboxGroupName = step == 0 ? "KusanagiGroup" : "KusanagiWideGroup";
            Natured(DamageTypeCombo.GenericPrimary);
            windowStarts = starts[step];
            windowEnds = ends[step];
            windowCuts = cuts[step];
            windowDamage = Damage(step);
            procCoefficient = 1f;
            pushForce = 300f;
            bonusForce = Vector3.zero;
            baseDuration = SasukeStaticValues.kusanagiDurations[step];
            earlyExitPercentTime = earlyExits[step];
            hitStopDuration = 0.04f;
            attackRecoil = 0.4f;
            hitHopVelocity = 4f;
            swingSoundString = SasukeSounds.kusanagiSwing;
            hitSoundString = "";
            muzzleString = "SwingCenter";
            swingEffectPrefab = null;
            hitEffectPrefab = SasukeAssets.hitSparkEffect;
            impactSound = SasukeAssets.kusanagiHitSound ?
                SasukeAssets.kusanagiHitSound.index :
                NetworkSoundEventIndex.Invalid;
            playbackRateParam = "Roll.playbackRate";

            base.OnEnter();

            if (NetworkServer.active)
                characterBody.AddTimedBuff(SasukeBuffs.slowedBuff,
                    duration * earlyExitPercentTime);
            StormVoice.Say(gameObject, SasukeVoiceLines.Grunt, 0.3f);
        }

        /// <summary>
        /// Gives one multiplier per window, matching the window counts in starts; the third blow
        /// totals 2.7 over three windows, and default serves step 3.
        /// </summary>
        static float[] Damage(int step)
        {
            switch (step)
            {
                case 0:
                    return new[] { 1.6f };
                case 1:
                    return new[] { 1f, 1f };
                case 2:
                    return new[] { 0.7f, 0.7f, 1.3f };
                default:
                    return new[] { 1.8f };
            }
        }

        protected override void PlayAttackAnimation()
        {
            PlayCrossfade("FullBody, Override", states[step],
                "Roll.playbackRate", duration, 0.05f);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (!isAuthority || !characterMotor || inHitPause)
                return;

            // The blow advances a little over its first part.
            float reach = duration *
                Mathf.Max(0.1f, attackStartPercentTime + 0.1f);
            float total = SasukeStaticValues.kusanagiSteps[step] *
                Mathf.Clamp01(stopwatch / reach);
            if (total <= stepped)
                return;

            Vector3 forward = characterDirection ?
                characterDirection.forward : transform.forward;
            forward.y = 0f;
            // Only the growth over stepped is added, so the stride is applied once in total; a
            // facing that flattens to zero normalizes to zero and adds no motion.
            characterMotor.rootMotion += forward.normalized *
                (total - stepped);
            stepped = total;
        }
    }
}
