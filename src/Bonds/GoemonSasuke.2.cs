/*
 * Plays a timed fire combo that reads all of its timings and sizes from combo. On entry she
 * appears beside the target. FixedUpdate then runs the seals, breath, wave, flood and burst marks
 * in order. From wave until flood, Row lays down rows of flame every rowInterval at a front given
 * by KizunaCombos.GoemonFront. From flood until burst, Boil scatters flames over the target area
 * every boilInterval, while Burn fires evenly spaced damage ticks there. Roll and Flood set
 * nextRow and nextBoil to the current time, so each phase starts on that frame. Only the authority
 * fires BlastAttacks; effects and sounds play on every instance.
 */
using KizunaMod;
using RoR2;
using SasukeShippudenMod.Modules;
using SasukeShippudenMod.Survivors.SasukeShippuden.Components;
using UnityEngine;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Bonds
{
    // Goemon Sasuke: a great fireball rolls out as a wall of fire toward the target — rows of flame
    // erupt along the line, then the ground around the target floods with fire that boils up and
    // burns in ticks, ending in a burst that launches the target.
    public class GoemonSasuke : KizunaPart
    {
        private const float fireShare = 0.25f;
        /// <summary>
        /// Also used as the height of each row's flames and as the base scale of the breath blasts.
        /// </summary>
        private const float breathTime = 0.8f;      // length of the KatonFireball clip
        private const float rowInterval = 0.08f;
        private const int rowCount = 5;
        private const float rowFlame = 2.6f;
        private const float boilInterval = 0.09f;
        private const float boilFlame = 2.2f;
        private const float launchForce = 2500f;

        /// <summary>
        /// Latch that starts the fireball clip once, because its start time is not a combo key that
        /// Passed can check.
        /// </summary>
        private bool breathing;
        private float nextRow;
        /// <summary>
        /// Count of rows spawned so far; its parity shifts every other row half a step, and
        /// multiples of 3 and 4 add ground fire and sound.
        /// </summary>
        private int rows;
        private float nextBoil;
        /// <summary>
        /// Incremented before use, so the first boil uses index 1 in the golden-angle scatter.
        /// </summary>
        private int boils;
        /// <summary>
        /// Number of damage ticks between flood and burst, set in OnEnter.
        /// </summary>
        private int ticks;
        /// <summary>
        /// Ticks already fired; each one raises the time at which the next is due.
        /// </summary>
        private int ticksDone;

        public override void OnEnter()
        {
            base.OnEnter();
            // With no combo nothing is set up, and FixedUpdate returns early as well.
            if (combo == null)
            {
                return;
            }
            // Rounded and floored at 1, so the tick interval in FixedUpdate never divides by zero;
            // a ticks value of 0.3 rounds to 0 and becomes 1.
            ticks = Mathf.Max(1, Mathf.RoundToInt(combo["ticks"]));
            Afterimage.Spawn(gameObject, new Color(0.45f, 0.75f, 1f), new Color(0.05f, 0.1f, 0.2f, 0.35f), 0.45f);
            // The spot Appear returns is used for the arrival burst effect.
            Vector3 spot = Appear(Frame(combo["standSide"], -combo["standDistance"]));
            if (SasukeAssets.chidoriBurstEffect)
            {
                EffectManager.SpawnEffect(SasukeAssets.chidoriBurstEffect,
                    new EffectData { origin = spot + Vector3.up, scale = 0.7f }, false);
            }
            Util.PlaySound(SasukeSounds.chidoriDash, gameObject);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (combo == null)
            {
                return;
            }
            Hold();
            Face(forward);

            // The fireball clip starts 0.2 s before the breath mark, so the animation leads the
            // flame effects.
            float fire = combo["breath"] - 0.2f;
            if (Passed("seals"))
            {
                // The seal clip is stretched over the time from seals to the fireball, with a
                // floor of 0.1 s; seals 0.3 and breath 1.0 give fire 0.8 and a length of 0.5.
                PlayCrossfade("FullBody, Override", "KatonSeals", "Roll.playbackRate",
                    Mathf.Max(0.1f, fire - combo["seals"]), 0.06f);
            }
            if (!breathing && fixedAge >= fire)
            {
                breathing = true;
                PlayCrossfade("FullBody, Override", "KatonFireball", "Roll.playbackRate", breathTime, 0.05f);
                StormVoice.Say(gameObject, SasukeVoiceLines.Katon, 1f, true);
            }

            if (Passed("breath"))
            {
                Breathe();
            }
            if (Passed("wave"))
            {
                Roll();
            }
            // The window is half-open, from wave up to but not including flood, and spawns at most
            // one row per frame.
            if (fixedAge >= combo["wave"] && fixedAge < combo["flood"] && fixedAge >= nextRow)
            {
                Row();
            }
            if (Passed("flood"))
            {
                Flood();
            }
            if (fixedAge >= combo["flood"] && fixedAge < combo["burst"] && fixedAge >= nextBoil)
            {
                Boil();
            }
            // Example: flood 2.0, burst 3.0 and 4 ticks give an interval of 0.25. Ticks then land
            // at 2.15, 2.40, 2.65 and 2.90, each 0.6 of the way into its slot, so the last tick
            // comes before the burst. The while loop catches up if a long frame passes several due
            // times.
            float interval = (combo["burst"] - combo["flood"]) / ticks;
            while (ticksDone < ticks && fixedAge >= combo["flood"] + interval * (ticksDone + 0.6f))
            {
                Burn(++ticksDone);
            }
            if (Passed("burst"))
            {
                Burst();
            }
        }

        private void Breathe()
        {
            Util.PlaySound(SasukeSounds.fireBreath, gameObject);
            if (SasukeAssets.mouthFireEffect)
            {
                EffectManager.SimpleMuzzleFlash(SasukeAssets.mouthFireEffect, gameObject, "MouthPoint", false);
            }
            if (SasukeAssets.fireBlastEffect)
            {
                // A row of blasts, growing as they step toward the target — the fire is travelling
                for (int i = 1; i <= 3; i++)
                {
                    // i runs from 1 to 3, so each blast sits 1.2 further along the frame than the
                    // last, with scales 1.15, 1.5 and 1.85.
                    EffectManager.SpawnEffect(SasukeAssets.fireBlastEffect,
                        new EffectData
                        {
                            origin = Frame(combo["standSide"] * 0.4f, -combo["standDistance"] + 1.2f * i, 1.3f),
                            scale = breathTime + 0.35f * i
                        }, false);
                }
            }
            // A short shake, 0.2 s long, centred on her own body.
            ShakeEmitter.CreateSimpleShakeEmitter(characterBody.corePosition,
                new Wave { amplitude = 1.2f, frequency = 20f, cycleOffset = 0f }, 0.2f, 12f, true);
        }

        private void Roll()
        {
            // Makes the first Row run on this same frame.
            nextRow = fixedAge;
            Util.PlaySound(SasukeSounds.fireBlast, gameObject);
            Util.PlaySound(SasukeSounds.groundFire, gameObject);
            // The shake lasts from the wave to the burst and reaches four times the combo radius.
            ShakeEmitter.CreateSimpleShakeEmitter(target,
                new Wave { amplitude = 2f, frequency = 14f, cycleOffset = 0f },
                combo["burst"] - combo["wave"], combo.radius * 4f, true);
        }

        private void Row()
        {
            nextRow = fixedAge + rowInterval;
            // The front is derived from the time since the wave began.
            float front = KizunaCombos.GoemonFront(combo, fixedAge - combo["wave"]);
            float spread = combo["waveWidth"];
            for (int i = 0; i < rowCount; i++)
            {
                // Alternate rows are offset half a step, so the wall has no vertical gaps
                float offset = Mathf.Lerp(-0.5f, 0.5f, (i + (rows % 2) * 0.5f) / rowCount) * spread;
                // Even rows sample t = 0, 0.2 … 0.8, giving offsets from -0.5 to 0.3 of spread;
                // odd rows sample 0.1 … 0.9, giving -0.4 to 0.4. Each point is snapped with
                // Kizuna.Ground before its flame is lifted by breathTime.
                Vector3 spot = Kizuna.Ground(Frame(offset, front), 4f, 8f);
                if (SasukeAssets.fireBlastEffect)
                {
                    EffectManager.SpawnEffect(SasukeAssets.fireBlastEffect,
                        new EffectData { origin = spot + Vector3.up * breathTime,
                                         scale = rowFlame }, false);
                }
            }
            // Rows 0, 3, 6 and so on add a ground fire 1.5 behind the front, scaled to the wave
            // width.
            if (rows % 3 == 0 && SasukeAssets.groundFireEffect)
            {
                EffectManager.SpawnEffect(SasukeAssets.groundFireEffect,
                    new EffectData { origin = Kizuna.Ground(Frame(0f, front - 1.5f), 4f, 8f), scale = spread * 0.35f }, false);
            }
            if (rows % 4 == 0)
            {
                Util.PlaySound(SasukeSounds.fireBlast, gameObject);
            }
            rows++;
        }

        private void Flood()
        {
            // Makes the first Boil run on this same frame.
            nextBoil = fixedAge;
            if (SasukeAssets.groundFireEffect)
            {
                EffectManager.SpawnEffect(SasukeAssets.groundFireEffect,
                    new EffectData { origin = target, scale = combo["waveWidth"] * 0.55f }, false);
            }
            Util.PlaySound(SasukeSounds.groundFire, gameObject);
        }

        private void Boil()
        {
            nextBoil = fixedAge + boilInterval;
            boils++;
            // Golden angle: each boil lands somewhere over the whole lake rather than the last one
            float turn = boils * 137.5f;
            // Sqrt of the fractional part spreads the boils evenly over the disc's area. Boil 1
            // gives frac 0.618, sqrt 0.786 of the half-width, at 137.5°; boil 2 gives frac 0.236,
            // sqrt 0.486, at 275°.
            float along = Mathf.Sqrt(Mathf.Repeat(boils * 0.618f, 1f)) * combo["waveWidth"] * 0.5f;
            Vector3 spot = Kizuna.Ground(target + Quaternion.AngleAxis(turn, Vector3.up) * forward * along, 4f, 8f);
            if (SasukeAssets.fireBlastEffect)
            {
                EffectManager.SpawnEffect(SasukeAssets.fireBlastEffect,
                    new EffectData { origin = spot + Vector3.up * 0.6f, scale = boilFlame }, false);
            }
            if (boils % 4 == 0)
            {
                Util.PlaySound(SasukeSounds.fireBlast, gameObject);
            }
        }

        private void Burn(int index)
        {
            // Damage ticks are fired by the authority only and spawn no effects of their own.
            if (!isAuthority)
            {
                return;
            }
            BlastAttack attack = FinalBlast(SasukeDamage.Burning(DamageTypeCombo.GenericSecondary));
            attack.position = target + Vector3.up;
            // Half the wave width, the same radius over which Boil scatters its flames.
            attack.radius = combo["waveWidth"] * 0.5f;
            attack.baseDamage = damageStat * combo["tickDamage"];
            // With no force the ticks do not push the target before the burst launches it.
            attack.baseForce = 0f;
            attack.procCoefficient = 0.5f;
            SasukeDamage.MarkFire(attack);
            attack.Fire();
        }

        private void Burst()
        {
            if (isAuthority)
            {
                DamageTypeCombo damage = SasukeDamage.Burning(DamageTypeCombo.GenericSecondary);
                // Stun is added on top of the burning damage type.
                damage.damageType |= DamageType.Stun1s;
                BlastAttack attack = FinalBlast(damage);
                attack.baseForce = 1200f;
                // Adds an upward push of launchForce on top of the 1200 base force.
                attack.bonusForce = Vector3.up * launchForce;
                SasukeDamage.MarkFire(attack);
                attack.Fire();
            }
            if (SasukeAssets.fireBlastEffect)
            {
                // Two blasts, one at chest height and a smaller one 4 units up.
                EffectManager.SpawnEffect(SasukeAssets.fireBlastEffect,
                    new EffectData { origin = target + Vector3.up, scale = combo.radius * 0.55f }, false);
                EffectManager.SpawnEffect(SasukeAssets.fireBlastEffect,
                    new EffectData { origin = target + Vector3.up * 4f, scale = combo.radius * 0.35f }, false);
            }
            if (SasukeAssets.groundFireEffect)
            {
                EffectManager.SpawnEffect(SasukeAssets.groundFireEffect,
                    new EffectData { origin = target, scale = combo.radius * 0.6f }, false);
            }
            Util.PlaySound(SasukeSounds.fireBlast, gameObject);
            ShakeEmitter.CreateSimpleShakeEmitter(target,
                new Wave { amplitude = 5f, frequency = 25f, cycleOffset = 0f }, 0.6f, combo.radius * 4f, true);
        }

        public override void OnExit()
        {
            // Clears the full-body override layer on the way out.
            PlayCrossfade("FullBody, Override", "BufferEmpty", 0.3f);
            base.OnExit();
        }
    }
}
