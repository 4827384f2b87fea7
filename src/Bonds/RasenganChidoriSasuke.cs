/*
 * Runs one character's part in a paired clash combo. The character lights a Chidori, charges
 * toward a clash point beside a partner's Rasengan, holds while a lightning dome grows around the
 * target, and ends with a burst. OnEnter works out the clash point, the charge speed and the
 * length of the formation window. FixedUpdate then sets off each stage when combo's named times
 * (form, charge, clash, thrust, burst) are reached. One timer, nextArc, paces ground arcs, clash
 * arcs and dome bolts alike. A dash trail created in Charge is released at the clash or on exit.
 * Only the authority fires the final blast.
 */
using EntityStates;
using HG;
using KizunaMod;
using RoR2;
using RoR2.Audio;
using SasukeShippudenMod.Modules;
using SasukeShippudenMod.Survivors.SasukeShippuden.Components;
using SasukeShippudenMod.Survivors.SasukeShippuden.Nature;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Networking;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Bonds
{
    public class RasenganChidoriSasuke : KizunaPart, IChidoriState
    {
        private const float lightAt = 0.12f;
        private const float groundFrom = 0.2777778f;
        private const float groundTo = 0.8333333f;
        /// <summary>
        /// Gap between arcs to the partner during the clash. The dome phase uses domeBoltInterval
        /// instead, and ground arcs use 0.09.
        /// </summary>
        private const float arcInterval = 0.06f;
        private const float domeBoltInterval = 0.04f;
        private const float afterimageInterval = 0.07f;
        private const int burstBolts = 9;
        /// <summary>
        /// Point the charge heads for, set from the combo's frame at clashDistance.
        /// </summary>
        private Vector3 clashPoint;
        private float chargeSpeed;
        private float startDuration;
        private bool lit;
        private bool grounded;
        private bool burst;
        private float nextArc;
        private float nextAfterimage;
        /// <summary>
        /// Dash trail attached to the chest. ReleaseTrail nulls it, so releasing it a second time
        /// does nothing.
        /// </summary>
        private GameObject trail;
        public override void OnEnter()
        {
            base.OnEnter();
            if (combo == null) return;
            float side = combo["standSide"];
            clashPoint = Frame(side, -combo["clashDistance"]);
            // Charge speed is the gap between the stand and clash offsets divided by the charge
            // window, with the window floored at 0.1, and then raised by 10%. For example, (8 - 2)
            // / 0.5 * 1.1 = 13.2.
            chargeSpeed = (combo["standDistance"] - combo["clashDistance"]) / Mathf.Max(0.1f, combo["clash"] - combo["charge"]) * 1.1f;
            startDuration = combo["charge"] - combo["form"];
            Afterimage.Spawn(gameObject, new Color(0.45f, 0.75f, 1f), new Color(0.05f, 0.1f, 0.2f, 0.35f), 0.45f);
            Vector3 start = Appear(Frame(side, -combo["standDistance"]));
            if (SasukeAssets.chidoriBurstEffect)
            {
                EffectManager.SpawnEffect(SasukeAssets.chidoriBurstEffect,
                    new EffectData { origin = start + Vector3.up, scale = 0.7f }, false);
            }
            Util.PlaySound(SasukeSounds.chidoriDash, gameObject);
            PlayCrossfade("FullBody, Override", "PairStart", "Roll.playbackRate", startDuration, 0.05f);
        }
        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (combo == null) return;
            // Progress through the form-to-charge window as a fraction, which can fall below 0 or
            // rise above 1. The groundFrom and groundTo thresholds are compared against it.
            float formation = (fixedAge - combo["form"]) / Mathf.Max(0.1f, startDuration);
            // The Chidori lights at a fixed 0.12 s into the state, not at a combo time.
            if (!lit && fixedAge >= lightAt)
            {
                lit = true;
                SasukeCast.Get(gameObject).Light(GetModelChildLocator(), SasukeAssets.chidoriPrefab, "ChidoriPoint");
                Util.PlaySound(SasukeSounds.bladeCrackle, gameObject);
            }
            if (!grounded && formation >= groundFrom) Ground();
            // Between groundFrom and groundTo, short arcs run from the hand to random grounded
            // points nearby, about every 0.09 s.
            if (grounded && formation < groundTo && fixedAge >= nextArc)
            {
                nextArc = fixedAge + 0.09f;
                Vector3 hand = Hand();
                LightningBolt.Create(hand, Kizuna.Ground(hand + Random.insideUnitSphere * 1.2f, 1f, 2f), 0.05f, 0.1f, false);
            }
            if (Passed("charge")) Charge();
            if (Passed("clash"))
            {
                // The clash animation's playback value is the clash-to-thrust span scaled by
                // 36/30.
                PlayCrossfade("FullBody, Override", "PairClash", "Roll.playbackRate",
                    (combo["thrust"] - combo["clash"]) * 36f / 30f, 0.05f);
                Util.PlaySound(SasukeSounds.kirinCast, gameObject);
                ReleaseTrail();
            }
            if (Passed("thrust")) Thrust();
            if (Passed("burst")) Burst();
            // The character moves only between charge and clash, with afterimages at most every
            // afterimageInterval. Outside that window it holds position.
            if (fixedAge >= combo["charge"] && fixedAge < combo["clash"])
            {
                MoveToward(clashPoint, chargeSpeed);
                if (fixedAge >= nextAfterimage)
                {
                    nextAfterimage = fixedAge + afterimageInterval;
                    Afterimage.Spawn(gameObject, new Color(0.45f, 0.75f, 1f), new Color(0.05f, 0.1f, 0.2f, 0.35f), 0.3f);
                }
            }
            else
            {
                Hold();
            }
            Face(forward);
            // During the clash, one bolt joins the hand to the partner's RasenganPoint, falling
            // back to 1.2 units ahead if that point is not found. A second, shorter bolt flickers
            // ahead.
            if (fixedAge >= combo["clash"] && fixedAge < combo["thrust"] && fixedAge >= nextArc)
            {
                nextArc = fixedAge + arcInterval;
                Vector3 hand = Hand();
                Transform rasengan = PartnerChild("RasenganPoint");
                Vector3 end = rasengan ? rasengan.position : hand + forward * 1.2f;
                LightningBolt.Create(hand, end, 0.06f, 0.1f, true);
                LightningBolt.Create(hand, hand + forward * 1.2f + Random.insideUnitSphere * 0.6f, 0.04f, 0.08f, false);
            }
            // Here the window check guarantees burst is later than thrust, so the division is
            // nonzero. As p goes from 0 to 1, reach grows from 0.15 to 0.85 of the radius and
            // width from 0.08 to 0.33. For example, p = 0.5 gives half the radius and a width of
            // 0.205.
            if (fixedAge >= combo["thrust"] && fixedAge < combo["burst"] && fixedAge >= nextArc)
            {
                nextArc = fixedAge + domeBoltInterval;
                float p = Mathf.Clamp01((fixedAge - combo["thrust"]) /
                    (combo["burst"] - combo["thrust"]));
                Vector3 dome = target + Vector3.up * 1.2f;
                float reach = combo.radius * Mathf.Lerp(0.15f, 0.85f, p);
                LightningBolt.Create(dome, dome + Random.onUnitSphere * reach,
                    0.08f + 0.25f * p, 0.12f, false);
            }
        }
        private Vector3 Hand()
        {
            Transform hand = FindModelChild("ChidoriPoint");
            // Falls back to the body's core when the model has no ChidoriPoint.
            return hand ? hand.position : characterBody.corePosition;
        }
        private void Ground()
        {
            grounded = true;
            if (SasukeAssets.kirinMarkEffect)
            {
                // The ground mark is shown for 0.5555555 of the formation window. For example, a
                // window of 0.9 s gives 0.5.
                float showtime = 0.5555555f * startDuration;
                EffectManager.SpawnEffect(SasukeAssets.kirinMarkEffect,
                    new EffectData { origin = Kizuna.Ground(Hand(), 1f, 2f), scale = 1.6f, genericFloat = showtime }, false);
            }
            Util.PlaySound(SasukeSounds.bladeLightningHit, gameObject);
        }
        private void Charge()
        {
            PlayCrossfade("FullBody, Override", "PairCharge", "Roll.playbackRate",
                (combo["clash"] - combo["charge"]) * 1.1f, 0.06f);
            Util.PlaySound(SasukeSounds.chidoriDash, gameObject);
            Transform chest = FindModelChild("Chest");
            // The trail is only created when both the chest bone and the prefab exist.
            if (chest && SasukeAssets.dashTrailPrefab)
            {
                trail = UnityEngine.Object.Instantiate(SasukeAssets.dashTrailPrefab, chest);
                trail.transform.localPosition = Vector3.zero;
            }
        }
        private void Thrust()
        {
            PlayCrossfade("FullBody, Override", "PairHold", 0.1f);
            SasukeCast light = GetComponent<SasukeCast>();
            if (light) light.Clear();
            Util.PlaySound(SasukeSounds.kirinStrike, gameObject);
        }
        private void Burst()
        {
            burst = true;
            PlayCrossfade("FullBody, Override", "PairEnd", "Roll.playbackRate",
                combo.duration - combo["burst"] + 0.4f, 0.08f);
            // The blade's nature decides the blast type. Fire adds burning and the fire mark, and
            // any other nature gets the Kizuna current mark instead.
            bool fire = BladeNature.IsFire(gameObject);
            if (isAuthority)
            {
                DamageTypeCombo comboDamage = DamageTypeCombo.GenericSpecial;
                comboDamage.damageType |= DamageType.Stun1s;
                if (fire) comboDamage = SasukeDamage.Burning(comboDamage);
                BlastAttack blast = FinalBlast(comboDamage);
                blast.baseForce = 600f;
                KizunaMarks.Mark(blast, KizunaMarks.longStun);
                if (fire) SasukeDamage.MarkFire(blast);
                else SasukeDamage.MarkKizunaCurrent(blast);
                blast.Fire();
            }
            Vector3 center = target + Vector3.up * 1.2f;
            if (SasukeAssets.boltImpactEffect)
            {
                EffectManager.SpawnEffect(SasukeAssets.boltImpactEffect, new EffectData
                    { origin = target, start = target + Vector3.up * 30f, scale = 5f }, false);
            }
            if (SasukeAssets.chidoriBurstEffect) EffectManager.SpawnEffect(SasukeAssets.chidoriBurstEffect, new EffectData { origin = center, scale = combo.radius * 0.5f }, false);
            if (fire && SasukeAssets.fireBlastEffect) EffectManager.SpawnEffect(SasukeAssets.fireBlastEffect, new EffectData { origin = center, scale = combo.radius * 0.45f }, false);
            // A random starting angle spreads nine bolts evenly around the target. Each ends at 75
            // to 100% of the radius, so the pattern differs every time.
            float spin = Random.Range(0f, 360f);
            for (int i = 0; i < burstBolts; i++)
            {
                Vector3 dir = Quaternion.AngleAxis(spin + 360f * i / burstBolts, Vector3.up) * forward;
                Vector3 end = Kizuna.Ground(target + dir * combo.radius * Random.Range(0.75f, 1f), 3f, 6f) + Vector3.up * 0.2f;
                LightningBolt.Create(center, end, 0.35f, 0.35f, false);
            }
            Util.PlaySound(SasukeSounds.kirinStrike, gameObject);
            Util.PlaySound(SasukeSounds.chidoriBlast, gameObject);
            ShakeEmitter.CreateSimpleShakeEmitter(target, new Wave { amplitude = 4f, frequency = 28f }, 0.5f, combo.radius * 4f, true);
        }
        private void ReleaseTrail()
        {
            if (!trail) return;
            // The trail is detached with its world position kept, and it stops emitting. It is
            // destroyed once its trail time plus 0.1 s has passed, or after 0.5 s when it has no
            // TrailRenderer, so the streak can fade rather than vanish.
            trail.transform.SetParent(null, true);
            TrailRenderer trace = trail.GetComponent<TrailRenderer>();
            if (trace) trace.emitting = false;
            UnityEngine.Object.Destroy(trail, trace ? trace.time + 0.1f : 0.5f);
            trail = null;
        }
        public override void OnExit()
        {
            SasukeCast light = GetComponent<SasukeCast>();
            if (light) light.Clear();
            ReleaseTrail();
            // A longer blend is used when the burst has already played.
            PlayCrossfade("FullBody, Override", "BufferEmpty", burst ? 0.3f : 0.2f);
            base.OnExit();
        }
    }
}
