/*
 * Plays the Goemon bond as a timeline read from combo. OnEnter places the stand and reads the burn
 * tick count. FixedUpdate then checks fixedAge against the seals, breath, wave, flood and burst
 * entries and runs each beat. Two of those beats start repeating spawners: Roll arms nextRow so
 * Row repeats from wave until flood, and Flood arms nextBoil so Boil repeats from flood until
 * burst. Burn ticks are spread over the flood window and, like Burst, deal damage only on the
 * authority; the other beats only spawn effects, sounds and shakes.
 */
using KizunaMod;
using RoR2;
using SasukeShippudenMod.Modules;
using SasukeShippudenMod.Survivors.SasukeShippuden.Components;
using UnityEngine;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Bonds {
    // Goemon fire bond. The stand appears to one side, forms seals and breathes a fire beam. Rows of
    // flame then roll out ahead and the ground around the target floods with fire, which burns in
    // ticks. A final blast stuns everyone still caught in it and launches them upward.
    public class GoemonSasuke : KizunaPart {
        const float fireShare = 0.25f;
        const float breathTime = 0.8f;
        const float rowInterval = 0.08f;        // seconds between the rows flaring ahead
        const int rowCount = 5;                 // flare bursts across a row
        const float rowFlame = 2.6f;
        const float boilInterval = 0.09f;
        const float boilFlame = 2.2f;
        /// <summary>
        /// Upward bonusForce that Burst adds on top of its 1200 base force; this is what launches
        /// targets.
        /// </summary>
        const float launchForce = 2500f;

        bool breathing;
        float nextRow, nextBoil;
        /// <summary>
        /// rows and boils count the spawned rows and boils and drive their alternating patterns.
        /// ticksDone counts Burn calls against the total in ticks.
        /// </summary>
        int rows, boils, ticks, ticksDone;

        public override void OnEnter() {
            base.OnEnter();
            if (combo == null) return;
            // Clamped to at least one tick, which also keeps the tick length computed in
            // FixedUpdate from dividing by zero.
            ticks = Mathf.Max(1, Mathf.RoundToInt(combo["ticks"]));
            Afterimage.Spawn(
                gameObject,
                new Color(0.45f, 0.75f, 1f),
                new Color(0.05f, 0.1f, 0.2f, 0.35f),
                0.45f
            );
            // Appear returns the stand's position, so the arrival burst and the sound start where
            // the stand actually lands.
            var appear = Appear(Frame(combo["standSide"], -combo["standDistance"], 0f));
            if (SasukeAssets.chidoriBurstEffect)
                EffectManager.SpawnEffect(SasukeAssets.chidoriBurstEffect, new EffectData {
                    origin = appear + Vector3.up, scale = 0.7f
                }, false);
            Util.PlaySound(SasukeSounds.chidoriDash, gameObject);
        }

        public override void FixedUpdate() {
            base.FixedUpdate();
            if (combo == null) return;
            Hold();
            Face(forward);
            var breath = (float)combo["breath"];
            // The fireball clip starts 0.2 s before the breath beat. With seals 0.5 and breath
            // 1.5, overAt is 1.3, and the seal clip is stretched over 0.8 s so it ends just as the
            // fireball begins.
            var overAt = breath - 0.2f;
            if (Passed("seals"))
                PlayCrossfade("FullBody, Override", "KatonSeals", "Roll.playbackRate", Mathf.Max(0.1f, overAt - (float)combo["seals"]), 0.06f);
            // breathing makes the fireball clip and the voice line start once, even though the
            // time check stays true on every later frame.
            if (!breathing && fixedAge >= overAt) {
                breathing = true;
                PlayCrossfade("FullBody, Override", "KatonFireball", "Roll.playbackRate", breathTime, 0.05f);
                StormVoice.Say(gameObject, SasukeVoiceLines.Katon, 1f, true);
            }
            if (Passed("breath")) Breathe();
            // Roll runs before the Row check and sets nextRow to the current time, so the first
            // row spawns on the same frame as the wave beat.
            if (Passed("wave")) Roll();
            if (fixedAge >= combo["wave"] && fixedAge < combo["flood"] && fixedAge >= nextRow) Row();
            if (Passed("flood")) Flood();
            if (fixedAge >= combo["flood"] && fixedAge < combo["burst"] && fixedAge >= nextBoil) Boil();
            // Burn ticks are centred in equal slices of the flood-to-burst window. With flood 2,
            // burst 4 and ticks 4, each slice is 0.5 s and ticks land at 2.3, 2.8, 3.3 and 3.8.
            // The while loop catches up if a single frame skips past several of them.
            var tick = ((float)combo["burst"] - (float)combo["flood"]) / ticks;
            while (ticksDone < ticks && fixedAge >= (float)combo["flood"] + tick * (ticksDone + 0.6f))
                Burn(++ticksDone);
            if (Passed("burst")) Burst();
        }

        void Breathe() {
            Util.PlaySound(SasukeSounds.fireBreath, gameObject);
            if (SasukeAssets.mouthFireEffect)
                EffectManager.SimpleMuzzleFlash(SasukeAssets.mouthFireEffect, gameObject, "MouthPoint", false);
            // The three flames grow with distance: scale is 0.8 plus 0.35 per step, giving 1.15,
            // 1.5 and 1.85, and each is spaced 1.2 further along the second Frame axis.
            if (SasukeAssets.fireBlastEffect)
                // Flames spaced out ahead of the stand along the beam, growing with distance.
                for (var i = 1; i <= 3; i++)
                    EffectManager.SpawnEffect(SasukeAssets.fireBlastEffect, new EffectData {
                        origin = Frame(combo["standSide"] * 0.4f, -combo["standDistance"] + 1.2f * i, 1.3f),
                        scale = breathTime + 0.35f * i,
                    }, false);
            ShakeEmitter.CreateSimpleShakeEmitter(characterBody.corePosition,
                new Wave { amplitude = 1.2f, frequency = 20f, cycleOffset = 0f }, 0.2f, 12f, true);
        }

        void Roll() {
            nextRow = fixedAge;
            Util.PlaySound(SasukeSounds.fireBlast, gameObject);
            Util.PlaySound(SasukeSounds.groundFire, gameObject);
            // The shake lasts from the wave beat to the burst beat, so it covers the rows, the
            // flood and the boils.
            ShakeEmitter.CreateSimpleShakeEmitter(target,
                new Wave { amplitude = 2f, frequency = 14f, cycleOffset = 0f }, (float)combo["burst"] - (float)combo["wave"], (float)combo.radius * 4f, true);
        }

        void Row() {
            nextRow = fixedAge + rowInterval;
            // GoemonFront turns the time since the wave beat into how far the current row sits
            // along the second Frame axis.
            var distance = KizunaCombos.GoemonFront(combo, fixedAge - (float)combo["wave"]);
            var width = (float)combo["waveWidth"];
            // With width 10, even rows put flares at -5, -3, -1, 1 and 3. The half-step shift
            // moves odd rows to -4, -2, 0, 2 and 4.
            for (var i = 0; i < rowCount; i++) {
                // Staggered every other row so the fence reads as edge-to-edge, not slats.
                var lateral = Mathf.Lerp(-0.5f, 0.5f, (i + (rows % 2) * 0.5f) / rowCount) * width;
                var point = Kizuna.Ground(Frame(lateral, distance, 0f), 4f, 8f);
                if (SasukeAssets.fireBlastEffect)
                    EffectManager.SpawnEffect(SasukeAssets.fireBlastEffect, new EffectData {
                        origin = point + Vector3.up * breathTime,
                        scale = rowFlame,
                    }, false);
            }
            // A ground fire patch is laid every third row, starting with the first row; a blast
            // sound plays every fourth row.
            if (rows % 3 == 0 && SasukeAssets.groundFireEffect)
                EffectManager.SpawnEffect(SasukeAssets.groundFireEffect, new EffectData {
                    origin = Kizuna.Ground(Frame(0f, distance - 1.5f, 0f), 4f, 8f),
                    scale = width * 0.35f,
                }, false);
            if (rows % 4 == 0) Util.PlaySound(SasukeSounds.fireBlast, gameObject);
            rows++;
        }

        void Flood() {
            // Arms Boil to run on this same frame, because the Boil check in FixedUpdate comes
            // after Flood.
            nextBoil = fixedAge;
            if (SasukeAssets.groundFireEffect)
                EffectManager.SpawnEffect(SasukeAssets.groundFireEffect, new EffectData {
                    origin = target,
                    scale = (float)combo["waveWidth"] * 0.55f,
                }, false);
            Util.PlaySound(SasukeSounds.groundFire, gameObject);
        }

        // Flames bursting up across the flooded ground in a golden-angle spiral around the target.
        void Boil() {
            nextBoil = fixedAge + boilInterval;
            boils++;
            // Each boil turns another 137.5°. The radius is the square root of the fractional part
            // of boils × 0.618, which spreads points evenly by area. With waveWidth 10, boil 1
            // lands at 137.5° and 3.93 out, and boil 2 at 275° and 2.43 out.
            var angle = boils * 137.5f;
            var radius = Mathf.Sqrt(Mathf.Repeat(boils * 0.618f, 1f)) * (float)combo["waveWidth"] * 0.5f;
            var point = Kizuna.Ground(target + Quaternion.AngleAxis(angle, Vector3.up) * forward * radius, 4f, 8f);
            if (SasukeAssets.fireBlastEffect)
                EffectManager.SpawnEffect(SasukeAssets.fireBlastEffect, new EffectData {
                    origin = point + Vector3.up * 0.6f,
                    scale = boilFlame,
                }, false);
            if (boils % 4 == 0) Util.PlaySound(SasukeSounds.fireBlast, gameObject);
        }

        void Burn(int index) {
            // Only the authority builds and fires the damage.
            if (!isAuthority) return;
            var roll = FinalBlast(SasukeDamage.Burning(DamageTypeCombo.GenericSecondary));
            roll.position = target + Vector3.up;
            // Half of waveWidth matches the outer edge of the boil spiral, so each tick covers the
            // flooded ground.
            roll.radius = (float)combo["waveWidth"] * 0.5f;
            roll.baseDamage = damageStat * (float)combo["tickDamage"];
            roll.baseForce = 0f;
            roll.procCoefficient = 0.5f;
            SasukeDamage.MarkFire(roll);
            roll.Fire();
        }

        void Burst() {
            // Burning with Stun1s added. Force is only set on this blast, so the burn ticks push
            // nothing and only the burst launches.
            if (isAuthority) {
                // The final blast burns, stuns and launches everyone still in the fire.
                var floodType = SasukeDamage.Burning(DamageTypeCombo.GenericSecondary);
                floodType.damageType |= DamageType.Stun1s;
                var flood = FinalBlast(floodType);
                flood.baseForce = 1200f;
                flood.bonusForce = Vector3.up * launchForce;
                SasukeDamage.MarkFire(flood);
                flood.Fire();
            }
            if (SasukeAssets.fireBlastEffect) {
                // Two stacked blasts at the target, one at body height and a smaller one 4 units
                // up, make a rising column.
                EffectManager.SpawnEffect(SasukeAssets.fireBlastEffect, new EffectData {
                    origin = target + Vector3.up,
                    scale = (float)combo.radius * 0.55f,
                }, false);
                EffectManager.SpawnEffect(SasukeAssets.fireBlastEffect, new EffectData {
                    origin = target + Vector3.up * 4f,
                    scale = (float)combo.radius * 0.35f,
                }, false);
            }
            if (SasukeAssets.groundFireEffect)
                EffectManager.SpawnEffect(SasukeAssets.groundFireEffect, new EffectData {
                    origin = target,
                    scale = (float)combo.radius * 0.6f,
                }, false);
            Util.PlaySound(SasukeSounds.fireBlast, gameObject);
            ShakeEmitter.CreateSimpleShakeEmitter(target,
                new Wave { amplitude = 5f, frequency = 25f, cycleOffset = 0f }, 0.6f, (float)combo.radius * 4f, true);
        }

        public override void OnExit() {
            // Clears the full-body layer so no seal or fireball clip keeps playing after the state
            // ends.
            PlayCrossfade("FullBody, Override", "BufferEmpty", 0.3f);
            base.OnExit();
        }
    }
}
