/*
 * Runs a two-part fire finisher: a cut with one burning hit window, then a breath that fires a
 * blast ahead of the body. FixedUpdate moves through the parts from the state stopwatch on every
 * peer and does nothing during hit pause. It crossfades to the breath clip at 37% of the duration
 * and calls Breathe at 59%. Sound and muzzle flash play on every peer, while the blast and the
 * forward stride run only on the authority.
 */
using System.Linq;
using EntityStates;
using SasukeShippudenMod.Modules;
using UnityEngine;
using UnityEngine.Networking;
using RoR2;
using RoR2.Audio;
using RoR2.Orbs;
using SasukeShippudenMod.Survivors.SasukeShippuden;
using SasukeShippudenMod.Survivors.SasukeShippuden.Bonds;
using SasukeShippudenMod.Survivors.SasukeShippuden.Nature;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.SkillStates
{
    /// <summary>
    /// The bond finisher: a wide fire cut, then a breath of fire that
    /// bursts ahead of the body.
    /// </summary>
    public class KusanagiFinisher : MultiBlow
    {
        const float cutShare = 0.37037036f;
        const float fireShare = 0.5925926f;
        bool cutDone, breathed;
        float stepped;

        public override void OnEnter()
        {
            hitboxGroupName = "KusanagiWideGroup";
            fire = true;
            current = false;
            damageType = SasukeDamage.Burning(DamageTypeCombo.GenericPrimary);
            windowStarts = new[] { 0.11111111f };
            windowEnds = new[] { 0.24074073f };
            windowDamage = new[] { 1f };
            windowCuts = new bool?[] { true };
            procCoefficient = 1f;
            pushForce = 300f;
            bonusForce = Vector3.zero;
            // Index 4 of the shared tables comes after the four combo blows, and the same index
            // picks the stride below.
            baseDuration = SasukeStaticValues.kusanagiDurations[4];
            // The cancel opens a little after the fire burst.
            earlyExitPercentTime = Mathf.Min(0.95f, fireShare + 0.2f);
            hitStopDuration = 0.05f;
            attackRecoil = 0.6f;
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
            Util.PlaySound(SasukeSounds.natureFire, gameObject);
            StormVoice.Say(gameObject, SasukeVoiceLines.Finisher, 0.5f, true);
            SasukeKizuna.FinisherThrown(characterBody);
        }

        protected override void PlayAttackAnimation()
        {
            PlayCrossfade("FullBody, Override", "KusanagiFireCut",
                "Roll.playbackRate", duration * cutShare, 0.05f);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            if (inHitPause)
                return;

            // The breath clip gets the remaining 63% of the duration: in a 1.35 s state the cut
            // ends at 0.5 s and the breath runs 0.85 s.
            if (!cutDone && stopwatch >= duration * cutShare)
            {
                // The cut resolved; the breath follows.
                cutDone = true;
                PlayCrossfade("FullBody, Override", "KusanagiFireBreath",
                    "Roll.playbackRate", duration * (1f - cutShare), 0.06f);
            }

            if (!breathed && stopwatch >= duration * fireShare)
                Breathe();

            if (!isAuthority || !characterMotor)
                return;

            // One stride slice over the first half of the cut.
            float reach = duration * cutShare * 0.5f;
            float total = SasukeStaticValues.kusanagiSteps[4] *
                Mathf.Clamp01(stopwatch / reach);
            if (total <= stepped)
                return;

            characterMotor.rootMotion += Forward() *
                (total - stepped);
            stepped = total;
        }

        Vector3 Forward()
        {
            var d = characterDirection ?
                characterDirection.forward : transform.forward;
            d.y = 0f;
            return d.sqrMagnitude > 0.0001f ? d.normalized : Vector3.forward;
        }

        void Breathe()
        {
            breathed = true;
            Util.PlaySound(SasukeSounds.fireBreath, gameObject);
            if (SasukeAssets.mouthFireEffect)
                EffectManager.SimpleMuzzleFlash(SasukeAssets.mouthFireEffect,
                    gameObject, "MouthPoint", false);

            if (!isAuthority)
                return;

            Vector3 forward = Forward();
            // The blast sits 4.5 ahead of the feet and 1 up, with radius 4, no falloff and 3.5 ×
            // damageStat. Its push is the facing tilted up by 0.35 and normalized: facing (0,0,1)
            // gives about (0, 264, 755), magnitude 800.
            var position = characterBody.footPosition + forward * 4.5f +
                Vector3.up * 1f;
            var attack = new BlastAttack
            {
                attacker = gameObject,
                inflictor = gameObject,
                teamIndex = GetTeam(),
                attackerFiltering = AttackerFiltering.NeverHitSelf,
                position = position,
                radius = 4f,
                falloffModel = BlastAttack.FalloffModel.None,
                baseDamage = 3.5f * damageStat,
                baseForce = 0f,
                bonusForce = (forward + Vector3.up * 0.35f).normalized *
                    800f,
                crit = RollCrit(),
                damageType = SasukeDamage.Burning(
                    DamageTypeCombo.GenericPrimary),
                procCoefficient = 1f
            };
            SasukeDamage.MarkFire(attack);
            // The screen shake plays only when at least one target was hit, while the effect below
            // spawns either way.
            if (attack.Fire().hitCount > 0)
                ShakeEmitter.CreateSimpleShakeEmitter(position,
                    new Wave { amplitude = 1.5f, frequency = 25f }, 0.25f,
                    20f, true);

            if (SasukeAssets.fireBlastEffect)
                EffectManager.SpawnEffect(SasukeAssets.fireBlastEffect,
                    new EffectData { origin = position, scale = 4f }, true);
        }
    }
}
