/*
 * Runs a timed fire combo step driven by the combo's named times. After Appear places the
 * character beside the target, each tick plays the seal and fireball animations and then rolls
 * staggered flame rows between the wave and flood keys, at distances from
 * KizunaCombos.GoemonFront. From flood to burst it boils flames around the target and spreads
 * burning damage ticks over the same span. It ends with a launching burst. Row and Boil each run
 * off their own next-time field, which Roll and Flood reset when their keys pass. Damage runs only
 * on the authority.
 */
using KizunaMod;
using R2API;
using RoR2;
using SasukeShippudenMod.Modules;
using SasukeShippudenMod.Survivors.SasukeShippuden.Boss;
using SasukeShippudenMod.Survivors.SasukeShippuden.Components;
using SasukeShippudenMod.Survivors.SasukeShippuden.SkillStates;
using UnityEngine;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Bonds
{
    public class GoemonSasuke : KizunaPart
    {
        private const float fireShare = 0.25f;
        /// <summary>
        /// Duration passed to the fireball crossfade, which starts 0.2 seconds before the breath
        /// key.
        /// </summary>
        private const float breathTime = 0.8f;
        private const float rowInterval = 0.08f;
        private const int rowCount = 5;
        private const float rowFlame = 2.6f;
        private const float boilInterval = 0.09f;
        private const float boilFlame = 2.2f;
        private const float launchForce = 2500f;
        private bool breathing;
        /// <summary>
        /// Next time Row may fire; Roll sets it to the current time, so the first row appears on
        /// the same tick the wave key passes.
        /// </summary>
        private float nextRow;
        private int rows;
        private float nextBoil;
        private int boils;
        /// <summary>
        /// ticks is the total number of damage ticks and ticksDone how many have fired; the while
        /// loop in FixedUpdate compares them, so a late frame fires every overdue tick at once.
        /// </summary>
        private int ticks;
        private int ticksDone;

        public override void OnEnter()
        {
            base.OnEnter();
            if (combo == null) return;
            // Clamped to at least one so the tick step in FixedUpdate never divides by zero, even
            // when the combo gives 0 or a negative count.
            ticks = Mathf.Max(1, Mathf.RoundToInt(combo["ticks"]));
            Afterimage.Spawn(gameObject, new Color(0.45f, 0.75f, 1f), new Color(0.05f, 0.1f, 0.2f, 0.35f), 0.45f);
            var locus = Appear(Frame(combo["standSide"], -combo["standDistance"], 0f));
            if (SasukeAssets.chidoriBurstEffect) EffectManager.SpawnEffect(SasukeAssets.chidoriBurstEffect, new EffectData { origin = locus + Vector3.up, scale = 0.7f }, false);
            Util.PlaySound(SasukeSounds.chidoriDash, gameObject);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (combo == null) return;
            Hold();
            Face(forward);
            float breath = combo["breath"] - 0.2f;
            // The seal animation spans from the seals key to the fireball start, floored at 0.1
            // seconds so a short or reversed gap cannot give a zero or negative duration.
            if (Passed("seals")) PlayCrossfade("FullBody, Override", "KatonSeals", "Roll.playbackRate", Mathf.Max(0.1f, breath - combo["seals"]), 0.06f);
            if (!breathing && fixedAge >= breath)
            {
                breathing = true;
                PlayCrossfade("FullBody, Override", "KatonFireball", "Roll.playbackRate", breathTime, 0.05f);
                StormVoice.Say(gameObject, SasukeVoiceLines.Katon, 1f, true);
            }
            if (Passed("breath")) Breathe();
            if (Passed("wave")) Roll();
            // Rows repeat every 0.08 seconds only while fixedAge is in [wave, flood); boils below
            // do the same in [flood, burst).
            if (fixedAge >= combo["wave"] && fixedAge < combo["flood"] && fixedAge >= nextRow) Row();
            if (Passed("flood")) Flood();
            if (fixedAge >= combo["flood"] && fixedAge < combo["burst"] && fixedAge >= nextBoil) Boil();
            float step = (combo["burst"] - combo["flood"]) / ticks;
            while (ticksDone < ticks && fixedAge >= combo["flood"] + step * (ticksDone + 0.6f)) Burn(++ticksDone);
            if (Passed("burst")) Burst();
        }

        private void Breathe()
        {
            Util.PlaySound(SasukeSounds.fireBreath, gameObject);
            if (SasukeAssets.mouthFireEffect) EffectManager.SimpleMuzzleFlash(SasukeAssets.mouthFireEffect, gameObject, "MouthPoint", false);
            if (SasukeAssets.fireBlastEffect)
            {
                for (int i = 1; i <= 3; i++) EffectManager.SpawnEffect(SasukeAssets.fireBlastEffect, new EffectData { origin = Frame(combo["standSide"] * 0.4f, -combo["standDistance"] + 1.2f * i, 1.3f), scale = 0.8f + 0.35f * i }, false);
            }
            ShakeEmitter.CreateSimpleShakeEmitter(characterBody.corePosition, new Wave { amplitude = 1.2f, frequency = 20f, cycleOffset = 0f }, 0.2f, 12f, true);
        }

        private void Roll()
        {
            nextRow = fixedAge;
            Util.PlaySound(SasukeSounds.fireBlast, gameObject);
            Util.PlaySound(SasukeSounds.groundFire, gameObject);
            ShakeEmitter.CreateSimpleShakeEmitter(target, new Wave { amplitude = 2f, frequency = 14f, cycleOffset = 0f }, combo["burst"] - combo["wave"], combo.radius * 4f, true);
        }

        private void Row()
        {
            nextRow = fixedAge + rowInterval;
            float front = KizunaCombos.GoemonFront(combo, fixedAge - combo["wave"]);
            float width = combo["waveWidth"];
            for (int i = 0; i < rowCount; i++)
            {
                // Even rows place flames at i/5 of the span and odd rows shift by half a slot:
                // with width 10, even rows sit at −5, −3, −1, 1, 3 and odd rows at −4, −2, 0, 2,
                // 4, so consecutive rows interlock.
                float side = Mathf.Lerp(-0.5f, 0.5f, (i + (rows % 2 == 0 ? 0f : 0.5f)) / rowCount) * width;
                Vector3 spot = Kizuna.Ground(Frame(side, front, 0f), 4f, 8f);
                if (SasukeAssets.fireBlastEffect) EffectManager.SpawnEffect(SasukeAssets.fireBlastEffect, new EffectData { origin = spot + Vector3.up * 0.8f, scale = rowFlame }, false);
            }
            // Ground fire on every third row and a sound on every fourth, both counted from row 0.
            if (rows % 3 == 0 && SasukeAssets.groundFireEffect) EffectManager.SpawnEffect(SasukeAssets.groundFireEffect, new EffectData { origin = Kizuna.Ground(Frame(0f, front - 1.5f, 0f), 4f, 8f), scale = width * 0.35f }, false);
            if (rows % 4 == 0) Util.PlaySound(SasukeSounds.fireBlast, gameObject);
            rows++;
        }

        private void Flood()
        {
            nextBoil = fixedAge;
            if (SasukeAssets.groundFireEffect) EffectManager.SpawnEffect(SasukeAssets.groundFireEffect, new EffectData { origin = target, scale = combo["waveWidth"] * 0.55f }, false);
            Util.PlaySound(SasukeSounds.groundFire, gameObject);
        }

        private void Boil()
        {
            nextBoil = fixedAge + boilInterval;
            boils++;
            // Golden-angle spiral: each boil turns a further 137.5 degrees, and its distance is
            // the square root of the fractional part of boils × 0.618 times half the waveWidth,
            // which spreads points evenly over the disc. Boil 1 sits at 137.5° and 0.393 × width,
            // boil 2 at 275° and 0.243 × width.
            float golden = boils * 137.5f;
            float dist = Mathf.Sqrt(Mathf.Repeat(boils * 0.618f, 1f)) * combo["waveWidth"] * 0.5f;
            Vector3 spot = Kizuna.Ground(target + Quaternion.AngleAxis(golden, Vector3.up) * forward * dist, 4f, 8f);
            if (SasukeAssets.fireBlastEffect) EffectManager.SpawnEffect(SasukeAssets.fireBlastEffect, new EffectData { origin = spot + Vector3.up * 0.6f, scale = boilFlame }, false);
            if (boils % 4 == 0) Util.PlaySound(SasukeSounds.fireBlast, gameObject);
        }

        private void Burn(int index)
        {
            // Each tick burns within half the waveWidth of a point one unit above the target, with
            // proc 0.5 and no force.
            if (!isAuthority) return;
            BlastAttack attack = FinalBlast(SasukeDamage.Burning(DamageTypeCombo.GenericSecondary));
            attack.position = target + Vector3.up;
            attack.radius = combo["waveWidth"] * 0.5f;
            attack.baseDamage = damageStat * combo["tickDamage"];
            attack.baseForce = 0f;
            attack.procCoefficient = 0.5f;
            SasukeDamage.MarkFire(attack);
            attack.Fire();
        }

        private void Burst()
        {
            if (isAuthority)
            {
                var damage = SasukeDamage.Burning(DamageTypeCombo.GenericSecondary);
                // The final hit adds a one-second stun and an upward bonus force of launchForce on
                // top of a base force of 1200.
                damage.damageType |= DamageType.Stun1s;
                BlastAttack attack = FinalBlast(damage);
                attack.baseForce = 1200f;
                attack.bonusForce = Vector3.up * launchForce;
                SasukeDamage.MarkFire(attack);
                attack.Fire();
            }
            if (SasukeAssets.fireBlastEffect)
            {
                EffectManager.SpawnEffect(SasukeAssets.fireBlastEffect, new EffectData { origin = target + Vector3.up, scale = combo.radius * 0.55f }, false);
                EffectManager.SpawnEffect(SasukeAssets.fireBlastEffect, new EffectData { origin = target + Vector3.up * 4f, scale = combo.radius * 0.35f }, false);
            }
            if (SasukeAssets.groundFireEffect) EffectManager.SpawnEffect(SasukeAssets.groundFireEffect, new EffectData { origin = target, scale = combo.radius * 0.6f }, false);
            Util.PlaySound(SasukeSounds.fireBlast, gameObject);
            ShakeEmitter.CreateSimpleShakeEmitter(target, new Wave { amplitude = 5f, frequency = 25f, cycleOffset = 0f }, 0.6f, combo.radius * 4f, true);
        }

        public override void OnExit()
        {
            PlayCrossfade("FullBody, Override", "BufferEmpty", 0.3f);
            base.OnExit();
        }
    }
}
