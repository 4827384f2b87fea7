/*
 * Plays a thrust in three parts: a start pose, a forward lunge, then a lightning lance with one
 * stunning hit window. FixedUpdate drives the parts from the state stopwatch on every peer. It
 * switches to the lunge clip at 12% of the duration and calls Thrust at 30%, while only the
 * authority applies the lunge root motion. A hit landed on the authority fires Thrust early if it
 * has not run yet, and the thrust flag keeps it to once.
 */
using System.Linq;
using EntityStates;
using SasukeShippudenMod.Modules;
using UnityEngine;
using UnityEngine.Networking;
using RoR2;
using RoR2.Audio;
using SasukeShippudenMod.Survivors.SasukeShippuden.Components;
using SasukeShippudenMod.Survivors.SasukeShippuden.Nature;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.SkillStates
{
    /// <summary>
    /// The Chidori Blade thrust: a short start, a lunge, then a lance of
    /// lightning drives forward from the grip.
    /// </summary>
    public class ChidoriBladeThrust : MultiBlow
    {
        const float startShare = 0.12f;
        const float thrustAt = 0.30f;
        const float lanceLifetime = 0.22f;
        bool lunging, thrust;
        float lunged;

        public override void OnEnter()
        {
            hitboxGroupName = "ThrustGroup";
            slashes = false;
            fire = false;
            current = true;
            var combo = DamageTypeCombo.GenericPrimary;
            // Stun1s is OR-ed into the generic primary combo, so the hit keeps its primary type
            // and also stuns.
            combo.damageType |= DamageType.Stun1s;
            damageType = combo;
            windowStarts = new[] { 0.32000002f };
            windowEnds = new[] { 0.44f };
            windowDamage = new[] { 4.5f };
            procCoefficient = 1f;
            pushForce = 0f;
            Vector3 forward = characterDirection ? characterDirection.forward : transform.forward;
            forward.y = 0f;
            // Knockback is the flattened facing times 800; if the facing flattens to near zero,
            // world forward is used instead.
            bonusForce = (forward.sqrMagnitude > 0.0001f ? forward.normalized : Vector3.forward) *
                800f;
            baseDuration = 0.7f;
            earlyExitPercentTime = 0.75f;
            hitStopDuration = 0.06f;
            attackRecoil = 0.6f;
            hitHopVelocity = 4f;
            swingSoundString = SasukeSounds.bladeCrackle;
            hitSoundString = "";
            muzzleString = "SwingCenter";
            swingEffectPrefab = null;
            hitEffectPrefab = SasukeAssets.hitSparkEffect;
            impactSound = SasukeAssets.bladeLightningHitSound ?
                SasukeAssets.bladeLightningHitSound.index :
                NetworkSoundEventIndex.Invalid;
            playbackRateParam = "Roll.playbackRate";
            base.OnEnter();
            // The slow is added only on the server and lasts until the early exit point, 75% of
            // the duration.
            if (NetworkServer.active)
                characterBody.AddTimedBuff(SasukeBuffs.slowedBuff,
                    duration * earlyExitPercentTime);
            BladeCurrent.Keep(gameObject, duration + 1f);
            Util.PlaySound(SasukeSounds.bladeCrackle, gameObject);
            StormVoice.Say(gameObject, SasukeVoiceLines.ChidoriBlade, 0.15f, true);
            StormVoice.Say(gameObject, SasukeVoiceLines.Finisher, 0.5f, false);
            SasukeShippudenMod.Survivors.SasukeShippuden.Bonds.SasukeKizuna.FinisherThrown(characterBody);
        }

        protected override void PlayAttackAnimation()
        {
            PlayCrossfade("FullBody, Override", "ChidoriBladeStart",
                "Roll.playbackRate", duration * startShare, 0.04f);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (inHitPause)
                return;

            if (!lunging && stopwatch >= duration * startShare)
            {
                lunging = true;
                PlayCrossfade("FullBody, Override", "ChidoriBladeLunge",
                    0.04f);
            }

            if (!thrust && stopwatch >= duration * thrustAt)
                Thrust();

            if (!isAuthority || !characterMotor || !lunging)
                return;

            // The forward lunge over the release.
            float lungeWindow = duration * 0.18f;
            // The lunge covers 6 units between 12% and 30% of the duration and ends as Thrust
            // fires. With duration 0.7 the window runs 0.126 s from 0.084 s, so at 0.147 s the
            // target total is 3. Only the increase over lunged is added, so the total never goes
            // past 6.
            float moveable = 6f *
                Mathf.Clamp01((stopwatch - duration * startShare) /
                    lungeWindow);
            if (moveable <= lunged)
                return;
            characterMotor.rootMotion += Forward() *
                (moveable - lunged);
            lunged = moveable;
        }

        Vector3 Forward()
        {
            var d = characterDirection ?
                characterDirection.forward : transform.forward;
            d.y = 0f;
            return d.sqrMagnitude > 0.0001f ? d.normalized : Vector3.forward;
        }

        void Thrust()
        {
            thrust = true;
            // The thrust clip is stretched to 1.6 times the remaining 70% of the duration, for
            // example 0.784 s in a 0.7 s state.
            PlayCrossfade("FullBody, Override", "ChidoriBladeThrust",
                "Roll.playbackRate",
                duration * (1f - thrustAt) * 1.6f, 0.03f);

            Vector3 from = characterBody.corePosition + Forward() * 0.8f;
            Vector3 to = characterBody.corePosition + Forward() * 8f;
            // Both bolts share the path from 0.8 to 8 units ahead of the core, one twice the width
            // of the other, and both are created on every peer. The burst effect below is spawned
            // only by the authority and sent to the others.
            LightningBolt.Create(from, to, 0.16f, lanceLifetime, false);
            LightningBolt.Create(from, to, 0.08f, lanceLifetime, true);
            ShakeEmitter.CreateSimpleShakeEmitter(from,
                new Wave { amplitude = 1.6f, frequency = 28f }, 0.2f, 20f, true);
            if (isAuthority && SasukeAssets.chidoriBurstEffect)
                EffectManager.SpawnEffect(SasukeAssets.chidoriBurstEffect,
                    new EffectData { origin = to, scale = 1.5f }, true);
        }

        protected override void OnHitEnemyAuthority()
        {
            base.OnHitEnemyAuthority();
            if (!thrust)
                Thrust();
        }
    }
}
