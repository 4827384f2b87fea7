/*
 * Plays a timed lightning combo that reads its timings from combo. OnEnter places her, then
 * records leapFrom, middle and the clouds point above the target. FixedUpdate runs the gather,
 * dash, fence, kirin and strike marks. Between dash and fence, Track carries her along an arc to
 * middle; otherwise Hold keeps her in place. Plunge turns on fencing, after which Fence runs every
 * frame. It redraws bolts between the kunai from KizunaCombos.CageKunai and fires periodic
 * discharges until strike. Kirin sets heated, and Strike reads it to add burning, extra damage and
 * a KirinStorm.
 */
using KizunaMod;
using RoR2;
using SasukeShippudenMod.Survivors.SasukeShippuden.Components;
using UnityEngine;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Bonds
{
    // Lightning Cage Sasuke: she gathers a Chidori, leaps and dive-lands in the middle of a circle of
    // kunai, which closes as a lightning fence that discharges along its length until Kirin's
    // clouds gather over the target and the strike comes down.
    public class LightningCageSasuke : KizunaPart, IChidoriState
    {
        /// <summary>
        /// Passed to KizunaPart.Arc as the height parameter of the leap.
        /// </summary>
        private const float leapArc = 1.6f;
        private const float fenceRedraw = 0.08f;      // the fence's bolts re-strike this often
        private const float fenceBoltLifetime = 0.14f;
        private const float fenceHeight = 0.7f;       // the kunai stand a kunai's length off the ground

        /// <summary>
        /// Number of kunai, at least 1, so the modulo in Fence never divides by zero.
        /// </summary>
        private int count;
        private Vector3 leapFrom;
        private Vector3 middle;
        private Vector3 clouds;
        private bool fencing;
        /// <summary>
        /// Compared against age rather than fixedAge, so the redraw rate follows the frame update.
        /// </summary>
        private float nextRedraw;
        /// <summary>
        /// Parity of the redraw count alternates which kunai get a bolt from the middle.
        /// </summary>
        private int redraws;
        /// <summary>
        /// Discharges fired so far; the next one is due one interval after the last.
        /// </summary>
        private int discharges;
        /// <summary>
        /// Set in Kirin and read in Strike, so the heat check happens at cast time, not at impact.
        /// </summary>
        private bool heated;

        /// <summary>
        /// World position of kunai i in the ring, from the combo, target and forward.
        /// </summary>
        private Vector3 Kunai(int i)
        {
            return KizunaCombos.CageKunai(combo, target, forward, i);
        }

        public override void OnEnter()
        {
            base.OnEnter();
            if (combo == null)
            {
                return;
            }
            // A kunaiCount that rounds to 0 is raised to 1.
            count = Mathf.Max(1, Mathf.RoundToInt(combo["kunaiCount"]));
            Afterimage.Spawn(gameObject, new Color(0.45f, 0.75f, 1f),
                new Color(0.05f, 0.1f, 0.2f, 0.35f), 0.45f);
            Vector3 spot = Appear(Frame(combo["sasukeSide"], -combo["standDistance"]));
            if (SasukeAssets.chidoriBurstEffect)
            {
                EffectManager.SpawnEffect(SasukeAssets.chidoriBurstEffect,
                    new EffectData { origin = spot + Vector3.up, scale = 0.7f }, false);
            }
            Util.PlaySound(SasukeSounds.chidoriDash, gameObject);
            // A starting value only; Leap replaces it with her foot position when the dash begins.
            leapFrom = spot;
            middle = Frame(0f, -0.5f);
            // Clouds sit 2.2 × radius above the target; a radius of 10 puts them 22 units up.
            clouds = target + Vector3.up * (1.1f * combo.radius * 2f);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (combo == null)
            {
                return;
            }
            if (Passed("gather"))
            {
                Gather();
            }
            if (Passed("dash"))
            {
                Leap();
            }
            if (Passed("fence"))
            {
                Plunge();
            }
            if (Passed("kirin"))
            {
                Kirin();
            }
            if (Passed("strike"))
            {
                Strike();
            }

            // The progress fraction runs from 0 to 1 over the leap; dash 1.0 and fence 1.5 give
            // 0.5 at time 1.25.
            if (fixedAge >= combo["dash"] && fixedAge < combo["fence"])
            {
                Track(KizunaPart.Arc(leapFrom, middle,
                    (fixedAge - combo["dash"]) / (combo["fence"] - combo["dash"]), LightningCageSasuke.leapArc), 150f);
            }
            else
            {
                Hold();
            }
            Face(forward);

            if (fencing)
            {
                Fence();
            }
        }

        private void Gather()
        {
            // The gather clip is stretched to last exactly from gather to dash.
            PlayCrossfade("FullBody, Override", "ChidoriGather", "Roll.playbackRate", combo["dash"] - combo["gather"], 0.05f);
            // The Chidori lit here is cleared in Strike, and again in OnExit.
            SasukeCast.Get(gameObject).Light(GetModelChildLocator(), SasukeAssets.chidoriPrefab, "ChidoriPoint");
            Util.PlaySound(SasukeSounds.bladeCrackle, gameObject);
        }

        private void Leap()
        {
            leapFrom = characterBody.footPosition;
            PlayCrossfade("FullBody, Override", "ChidoriDash", 0.05f);
            Util.PlaySound(SasukeSounds.chidoriDash, gameObject);
        }

        private void Plunge()
        {
            fencing = true;
            PlayCrossfade("FullBody, Override", "DiveLand", "Roll.playbackRate", 0.9f, 0.04f);
            if (SasukeAssets.chidoriBurstEffect)
            {
                EffectManager.SpawnEffect(SasukeAssets.chidoriBurstEffect,
                    new EffectData { origin = middle + Vector3.up * 0.3f, scale = 2.5f }, false);
            }
            Util.PlaySound(SasukeSounds.chidoriBlast, gameObject);
            ShakeEmitter.CreateSimpleShakeEmitter(middle,
                new Wave { amplitude = 2.5f, frequency = 30f, cycleOffset = 0f }, 0.3f,
                combo["ringRadius"] * 4f, true);
        }

        // The closed fence — re-struck so it reads as one live wall — discharging along its length,
        // with bolts running from the middle out to the kunai.
        private void Fence()
        {
            // Bolts are redrawn every 0.08 s but live 0.14 s, so consecutive draws overlap and the
            // fence never goes dark.
            if (age >= nextRedraw)
            {
                nextRedraw = age + LightningCageSasuke.fenceRedraw;
                redraws++;
                Color bolt = SkyBolts.boltColor;
                for (int i = 0; i < count; i++)
                {
                    Vector3 here = Kunai(i) + Vector3.up * LightningCageSasuke.fenceHeight;
                    // (i + 1) % count links the last kunai back to the first and closes the ring;
                    // with one kunai, the bolt runs from it to itself.
                    SkyBolt.Spawn(here, Kunai((i + 1) % count) + Vector3.up * LightningCageSasuke.fenceHeight,
                        0.16f, 0.35f, LightningCageSasuke.fenceBoltLifetime, 0.7f, bolt);
                    // Every other kunai takes a bolt from the middle, alternating with each redraw.
                    if ((i + redraws) % 2 == 0)
                    {
                        SkyBolt.Spawn(middle + Vector3.up * 0.3f, here, 0.1f, 0.4f,
                            LightningCageSasuke.fenceBoltLifetime, 0.9f, bolt);
                    }
                }
            }

            // Floored at 0.1 s. Example: fence 2.0, interval 0.4 and strike 3.3 give discharges at
            // 2.4, 2.8 and 3.2; none fires at or after the strike.
            float interval = Mathf.Max(0.1f, combo["fenceInterval"]);
            while (fixedAge >= combo["fence"] + interval * (discharges + 1) && fixedAge < combo["strike"])
            {
                discharges++;
                if (isAuthority)
                {
                    BlastAttack discharge = FinalBlast(DamageTypeCombo.GenericSpecial);
                    // The extra 0.5 lets the blast reach past the ring itself; it has no force and
                    // a proc coefficient of 0.5.
                    discharge.radius = combo["ringRadius"] + 0.5f;
                    discharge.baseDamage = damageStat * combo["fenceDamage"];
                    discharge.baseForce = 0f;
                    discharge.procCoefficient = 0.5f;
                    discharge.Fire();
                }
            }
            // Redraws continue 0.35 s past the strike before fencing turns off.
            if (fixedAge >= combo["strike"] + 0.35f)
            {
                fencing = false;
            }
        }

        private void Kirin()
        {
            // With heat known, the strike arrives burning.
            heated = Heat.Known(characterBody) > 0;
            PlayAnimation("Gesture, Override", "KirinCast", "ThrowBomb.playbackRate", 0.9f, 0f);
            Util.PlaySound(SasukeSounds.kirinCast, gameObject);
            Util.PlaySound(SasukeSounds.kirinRoar, gameObject);
            // The time until the strike is sent through genericFloat to the mark, cloud and dragon
            // effects; the cloud gets 0.6 s more.
            float gathered = combo["strike"] - combo["kirin"];

            if (SasukeAssets.kirinMarkEffect)
            {
                EffectManager.SpawnEffect(SasukeAssets.kirinMarkEffect,
                    new EffectData { origin = target, scale = combo.radius, genericFloat = gathered }, false);
            }
            if (SasukeAssets.kirinCloudEffect)
            {
                EffectManager.SpawnEffect(SasukeAssets.kirinCloudEffect,
                    new EffectData { origin = clouds, scale = combo.radius, genericFloat = gathered + 0.6f }, false);
            }
            if (SasukeAssets.kirinDragonEffect)
            {
                EffectManager.SpawnEffect(SasukeAssets.kirinDragonEffect,
                    new EffectData { origin = target, start = clouds, scale = combo.radius, genericFloat = gathered }, false);
            }
        }

        private void Strike()
        {
            // The strike takes the cast out of her hands
            PlayCrossfade("Gesture, Override", "BufferEmpty", 0.1f);
            // The cast is cleared again in OnExit.
            SasukeCast cast = GetComponent<SasukeCast>();
            if (cast != null)
            {
                cast.Clear();
            }
            if (isAuthority)
            {
                DamageTypeCombo damage = DamageTypeCombo.GenericSpecial;
                damage.damageType |= DamageType.Stun1s;
                if (heated)
                {
                    // Heat charged — the strike burns
                    damage = SasukeDamage.Burning(damage);
                }
                BlastAttack attack = FinalBlast(damage);
                if (heated)
                {
                    // Applied after FinalBlast has set baseDamage, making a heated strike deal
                    // 1.5×.
                    attack.baseDamage *= 1.5f;
                    SasukeDamage.MarkFire(attack);
                }
                attack.baseForce = 1000f;
                KizunaMarks.Mark(attack, KizunaMarks.longStun);
                // The crit roll is captured so the follow-up storm uses the same result.
                bool crit = attack.crit;
                attack.Fire();
                if (heated)
                {
                    // A heated strike starts a storm at cloud height over the target, with twice
                    // her damage stat.
                    KirinStorm.Begin(gameObject, GetTeam(), target, clouds.y, combo.radius, 2f * damageStat, crit);
                }
            }

            if (SasukeAssets.kirinStrikeEffect)
            {
                EffectManager.SpawnEffect(SasukeAssets.kirinStrikeEffect,
                    new EffectData { origin = target, start = clouds, scale = combo.radius }, false);
            }
            if (SasukeAssets.kirinStrikeSound)
            {
                EffectManager.SimpleSoundEffect(SasukeAssets.kirinStrikeSound.index, target, false);
            }
            // For each kunai: a bolt from the middle, and an impact that falls from a point offset
            // from the clouds by 60% of the kunai's offset from the target.
            for (int i = 0; i < count; i++)
            {
                Vector3 place = Kunai(i);
                SkyBolt.Spawn(middle + Vector3.up * 0.5f, place + Vector3.up * LightningCageSasuke.fenceHeight,
                    0.5f, 0.6f, 0.4f, 1f, SkyBolts.boltColor);
                if (SasukeAssets.boltImpactEffect)
                {
                    EffectManager.SpawnEffect(SasukeAssets.boltImpactEffect,
                        new EffectData { origin = place, start = clouds + (place - target) * 0.6f, scale = 2f }, false);
                }
            }
            if (heated && SasukeAssets.fireBlastEffect)
            {
                EffectManager.SpawnEffect(SasukeAssets.fireBlastEffect,
                    new EffectData { origin = target + Vector3.up, scale = combo.radius * 0.4f }, false);
            }
            ShakeEmitter.CreateSimpleShakeEmitter(target,
                new Wave { amplitude = 4f, frequency = 30f, cycleOffset = 0f }, 0.5f, combo.radius * 4f, true);
        }

        public override void OnExit()
        {
            // Clears the cast and both override layers, even if the combo ended before Strike ran.
            SasukeCast cast = GetComponent<SasukeCast>();
            if (cast != null)
            {
                cast.Clear();
            }
            PlayCrossfade("Gesture, Override", "BufferEmpty", 0.1f);
            PlayCrossfade("FullBody, Override", "BufferEmpty", 0.3f);
            base.OnExit();
        }
    }
}
