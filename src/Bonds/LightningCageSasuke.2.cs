/*
 * Plays the Lightning Cage bond as a timeline read from combo. OnEnter places Sasuke beside the
 * target and precomputes the leap start, the cage middle and the cloud point. FixedUpdate runs the
 * gather, dash, fence, kirin and strike beats, steers the leap between dash and fence, and
 * otherwise calls Hold. Plunge sets fencing, which keeps Fence running every frame: it redraws
 * bolts between the kunai and, on the authority, fires periodic discharges until strike. Kirin
 * records whether Heat is active, and Strike reads that saved value for burning, extra damage and
 * the follow-up storm.
 */
using KizunaMod;
using RoR2;
using SasukeShippudenMod.Survivors.SasukeShippuden.Components;
using UnityEngine;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Bonds {
    // Sasuke — Lightning Cage. Sasuke appears beside the target and charges Chidori, leaps into the
    // middle of the kunai cage and seals it; the fence crackles and discharges while the Kirin is
    // called, then the lightning dragon strikes the centre and every kunai.
    public class LightningCageSasuke : KizunaPart, SasukeShippudenMod.Survivors.SasukeShippuden.Components.IChidoriState {
        const float leapArc = 1.6f;    // a body's hop into the fence, visibly off the ground
        // The fence is redrawn at this cadence for the whole hold.
        const float fenceRedraw = 0.08f;
        // Short-lived, not until-next-redraw.
        const float fenceBoltLifetime = 0.14f;
        const float fenceHeight = 0.7f;

        /// <summary>
        /// Number of kunai in the cage. Kunai positions are indexed 0 to count-1.
        /// </summary>
        int count;
        /// <summary>
        /// middle is the landing point of the leap and the source of the fence streams. clouds is
        /// where the dragon starts and where the strike bolts come from.
        /// </summary>
        Vector3 leapFrom, middle, clouds;
        bool fencing;
        float nextRedraw;
        int redraws, discharges;
        /// <summary>
        /// Set in Kirin and read in Strike, so Heat is sampled once, when the Kirin is called.
        /// </summary>
        bool heated;

        /// <summary>
        /// Kunai positions come from CageKunai for a given index. Fence pairs each one with (i + 1)
        /// % count to close the ring.
        /// </summary>
        Vector3 Kunai(int i) => KizunaCombos.CageKunai(combo, target, forward, i);

        public override void OnEnter() {
            base.OnEnter();
            if (combo == null) return;
            // At least one kunai, which keeps the (i + 1) % count in Fence from taking a modulo by
            // zero.
            count = Mathf.Max(1, Mathf.RoundToInt((float)combo["kunaiCount"]));
            Afterimage.Spawn(
                gameObject,
                new Color(0.45f, 0.75f, 1f),
                new Color(0.05f, 0.1f, 0.2f, 0.35f),
                0.45f
            );
            var appear = Appear(Frame((float)combo["sasukeSide"], -(float)combo["standDistance"], 0f));
            if (SasukeAssets.chidoriBurstEffect)
                EffectManager.SpawnEffect(SasukeAssets.chidoriBurstEffect, new EffectData {
                    origin = appear + Vector3.up, scale = fenceHeight
                }, false);
            Util.PlaySound(SasukeSounds.chidoriDash, gameObject);
            // Provisional start of the leap; Leap replaces it with the real foot position when the
            // dash begins.
            leapFrom = appear;
            middle = Frame(0f, -0.5f, 0f);
            // The clouds sit 2.2 × radius above the target; for example, radius 5 puts them 11 up.
            clouds = target + Vector3.up * (1.1f * (float)combo.radius * 2f);
        }

        public override void FixedUpdate() {
            base.FixedUpdate();
            if (combo == null) return;
            if (Passed("gather")) Gather();
            if (Passed("dash")) Leap();
            if (Passed("fence")) Plunge();
            if (Passed("kirin")) Kirin();
            if (Passed("strike")) Strike();
            // Leap runs earlier in the same frame, so leapFrom is already current. With dash 1.0
            // and fence 1.5, fixedAge 1.25 gives t 0.5, the middle of the arc, which rises by
            // leapArc.
            if (fixedAge >= combo["dash"] && fixedAge < combo["fence"]) {
                var t = ((float)fixedAge - (float)combo["dash"]) / ((float)combo["fence"] - (float)combo["dash"]);
                Track(Arc(leapFrom, middle, t, leapArc), 150f);
            } else Hold();
            Face(forward);
            if (fencing) Fence();
        }

        void Gather() {
            // The gather clip is stretched over the whole gap until the dash.
            PlayCrossfade("FullBody, Override", "ChidoriGather", "Roll.playbackRate", (float)combo["dash"] - (float)combo["gather"], 0.05f);
            // Lights the chidori at ChidoriPoint. Strike and OnExit both clear it, so it does not
            // outlive the state if the state ends before the strike.
            SasukeCast.Get(gameObject).Light(GetModelChildLocator(), SasukeAssets.chidoriPrefab, "ChidoriPoint");
            Util.PlaySound(SasukeSounds.bladeCrackle, gameObject);
        }

        // Off the charging stand, into the middle of the cage.
        void Leap() {
            // Taken at the moment of the dash, so the arc starts from wherever Sasuke actually is.
            leapFrom = characterBody.footPosition;
            PlayCrossfade("FullBody, Override", "ChidoriDash", 0.05f);
            Util.PlaySound(SasukeSounds.chidoriDash, gameObject);
        }

        // Landing inside the fence seals the cage.
        void Plunge() {
            // From here on, FixedUpdate calls Fence every frame until Fence clears this flag.
            fencing = true;
            PlayCrossfade("FullBody, Override", "DiveLand", "Roll.playbackRate", 0.9f, 0.04f);
            if (SasukeAssets.chidoriBurstEffect)
                EffectManager.SpawnEffect(SasukeAssets.chidoriBurstEffect, new EffectData {
                    origin = middle + Vector3.up * 0.3f, scale = 2.5f
                }, false);
            Util.PlaySound(SasukeSounds.chidoriBlast, gameObject);
            ShakeEmitter.CreateSimpleShakeEmitter(middle,
                new Wave { amplitude = 2.5f, frequency = 30f, cycleOffset = 0f }, 0.3f, (float)combo["ringRadius"] * 4f, true);
        }

        void Fence() {
            // A bolt to the next kunai along each edge and streams from the middle to the kunai.
            if (age >= nextRedraw) {
                nextRedraw = age + fenceRedraw;
                // The count's parity flips every redraw. On odd redraws, streams go to odd kunai;
                // on even redraws, to even kunai.
                redraws++;
                var white = SkyBolts.boltColor;
                for (var i = 0; i < count; i++) {
                    var from = Kunai(i) + Vector3.up * fenceHeight;
                    SkyBolt.Spawn(from, Kunai((i + 1) % count) + Vector3.up * fenceHeight, 0.16f, 0.35f, fenceBoltLifetime, fenceHeight, white);
                    // Every other stream, alternating round the cage with each redraw.
                    if ((i + redraws) % 2 == 0) SkyBolt.Spawn(middle + Vector3.up * 0.3f, from, 0.1f, 0.4f, fenceBoltLifetime, 0.9f, white);
                }
            }
            // Discharges land at fence + interval × n, and only while before strike. With fence 2,
            // interval 0.5 and strike 4, they land at 2.5, 3.0 and 3.5. The 0.1 floor bounds how
            // many can run per frame.
            var interval = Mathf.Max(0.1f, (float)combo["fenceInterval"]);
            while (fixedAge >= (float)combo["fence"] + interval * (discharges + 1) && fixedAge < (float)combo["strike"]) {
                discharges++;
                if (isAuthority) {
                    var spark = FinalBlast(DamageTypeCombo.GenericSpecial);
                    spark.radius = (float)combo["ringRadius"] + 0.5f;
                    spark.baseDamage = damageStat * (float)combo["fenceDamage"];
                    spark.baseForce = 0f;
                    spark.procCoefficient = 0.5f;
                    spark.Fire();
                }
            }
            // The fence keeps drawing 0.35 s past the strike, so the cage lingers under the
            // impact.
            if (fixedAge >= (float)combo["strike"] + 0.35f) fencing = false;
        }

        // Gesture layer — the jutsu holds while the body runs.
        void Kirin() {
            // Heat is read here, when the Kirin is called, and the result is saved for Strike.
            heated = SasukeShippudenMod.Survivors.SasukeShippuden.Components.Heat.Known(characterBody) > 0;
            base.PlayAnimation("Gesture, Override", "KirinCast", "ThrowBomb.playbackRate", 0.9f, 0f);
            Util.PlaySound(SasukeSounds.kirinCast, gameObject);
            Util.PlaySound("Play_magmaWorm_spawn_VO", gameObject);
            // The mark, clouds and dragon all run until the strike; the clouds linger a little longer.
            var strike = (float)combo["strike"] - (float)combo["kirin"];
            // genericFloat passes each effect's duration. The mark and the dragon last until
            // strike; the clouds last 0.6 s longer.
            if (SasukeAssets.kirinMarkEffect)
                EffectManager.SpawnEffect(SasukeAssets.kirinMarkEffect, new EffectData {
                    origin = target,
                    scale = (float)combo.radius,
                    genericFloat = strike,
                }, false);
            if (SasukeAssets.kirinCloudEffect)
                EffectManager.SpawnEffect(SasukeAssets.kirinCloudEffect, new EffectData {
                    origin = clouds,
                    scale = (float)combo.radius,
                    genericFloat = strike + 0.6f,
                }, false);
            if (SasukeAssets.kirinDragonEffect)
                EffectManager.SpawnEffect(SasukeAssets.kirinDragonEffect, new EffectData {
                    origin = target,
                    start = clouds,
                    scale = (float)combo.radius,
                    genericFloat = strike,
                }, false);
        }

        void Strike() {
            PlayCrossfade("Gesture, Override", "BufferEmpty", 0.1f);
            // Puts out the chidori lit in Gather.
            var cast = GetComponent<SasukeCast>();
            if (cast) cast.Clear();
            if (isAuthority) {
                var kirinType = DamageTypeCombo.GenericSpecial;
                kirinType.damageType |= DamageType.Stun1s;
                // Heat adds burning to the strike's stun, on top of the 1.5× damage and fire mark
                // below.
                if (heated) kirinType = SasukeDamage.Burning(kirinType);
                var kirin = FinalBlast(kirinType);
                if (heated) {
                    // Under Heat the Kirin burns and hits harder.
                    kirin.baseDamage *= 1.5f;
                    SasukeDamage.MarkFire(kirin);
                }
                kirin.baseForce = 1000f;
                KizunaMarks.Mark(kirin, KizunaMarks.longStun);
                // The crit result is captured before firing so the follow-up storm uses the same
                // roll as the strike.
                var crit = kirin.crit;
                kirin.Fire();
                // The storm starts only under Heat, at the cloud height, over the cage radius,
                // with twice damageStat.
                if (heated)
                    KirinStorm.Begin(gameObject, GetTeam(), target, clouds.y,
                        (float)combo.radius, 2f * damageStat, crit);
            }
            if (SasukeAssets.kirinStrikeEffect)
                EffectManager.SpawnEffect(SasukeAssets.kirinStrikeEffect, new EffectData {
                    origin = target, start = clouds, scale = (float)combo.radius,
                }, false);
            if (SasukeAssets.kirinStrikeSound)
                EffectManager.SimpleSoundEffect(SasukeAssets.kirinStrikeSound.index, target, false);
            // A white bolt from the middle to every kunai, with an impact at each.
            var white = SkyBolts.boltColor;
            for (var i = 0; i < count; i++) {
                var point = Kunai(i);
                SkyBolt.Spawn(middle + Vector3.up * 0.5f, point + Vector3.up * fenceHeight, 0.5f, 0.6f, 0.4f, 1f, white);
                // Each impact's start sits above the clouds, shifted by 60% of the kunai's offset
                // from the target, so each bolt comes down slanted over its own kunai.
                if (SasukeAssets.boltImpactEffect)
                    EffectManager.SpawnEffect(SasukeAssets.boltImpactEffect, new EffectData {
                        origin = point, start = clouds + (point - target) * 0.6f, scale = 2f,
                    }, false);
            }
            if (heated && SasukeAssets.fireBlastEffect)
                EffectManager.SpawnEffect(SasukeAssets.fireBlastEffect, new EffectData {
                    origin = target + Vector3.up, scale = (float)combo.radius * 0.4f,
                }, false);
            ShakeEmitter.CreateSimpleShakeEmitter(target,
                new Wave { amplitude = 4f, frequency = 30f, cycleOffset = 0f }, 0.5f, (float)combo.radius * 4f, true);
        }

        public override void OnExit() {
            // Clears the chidori and both animation layers in case the state ends before Strike
            // has done so.
            var cast = GetComponent<SasukeCast>();
            if (cast) cast.Clear();
            PlayCrossfade("Gesture, Override", "BufferEmpty", 0.1f);
            PlayCrossfade("FullBody, Override", "BufferEmpty", 0.3f);
            base.OnExit();
        }
    }
}
