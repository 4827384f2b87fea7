/*
 * Runs Sasuke's side of a paired Chidori-versus-Rasengan combo as a timed entity state that reads
 * the combo's named timings. OnEnter places him at the stand point and works out the clash point,
 * the dash speed and the intro length. Each tick, FixedUpdate compares fixedAge with those timings
 * to light the Chidori, mark the ground, dash from charge to clash, arc toward the partner from
 * clash to thrust, and grow bolts until burst. Burst fires the blast only on the authority, while
 * its effects play on every instance. OnExit clears the Chidori and the dash trail whether or not
 * burst was reached.
 */
using KizunaMod;
using RoR2;
using RoR2.Orbs;
using SasukeShippudenMod.Survivors.SasukeShippuden.Components;
using UnityEngine;
using UnityEngine.Networking;
using EntityStates;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Bonds
{
    public class RasenganChidoriSasuke : KizunaPart, IChidoriState
    {
        /// <summary>
        /// Measured in seconds of fixedAge, unlike groundFrom and groundTo, which are fractions of
        /// the intro's progress.
        /// </summary>
        private const float lightAt = 0.12f;
        private const float groundFrom = 0.2777778f;
        private const float groundTo = 5f / 6f;
        private const float arcInterval = 0.06f;
        private const float domeBoltInterval = 0.04f;
        private const float afterimageInterval = 0.07f;
        private const int burstBolts = 9;

        /// <summary>
        /// World point where the dash ends: clashDistance out from the combo frame on the stand
        /// side.
        /// </summary>
        private Vector3 clashPoint;
        /// <summary>
        /// Dash speed, sized so the stand-to-clash gap is covered before the clash time.
        /// </summary>
        private float chargeSpeed;
        private float startDuration;
        /// <summary>
        /// lit, grounded and burst latch one-shot steps so that each runs once; burst also sets the
        /// blend time in OnExit.
        /// </summary>
        private bool lit;
        private bool grounded;
        private bool burst;
        /// <summary>
        /// One timer shared by the ground arcs, the clash arcs and the growing bolts, so whichever
        /// phase is active sets the next tick for all of them.
        /// </summary>
        private float nextArc;
        private float nextAfterimage;
        private GameObject trail;

        public override void OnEnter()
        {
            base.OnEnter();
            // Without combo timings nothing can be placed, so the state stays inert; FixedUpdate
            // makes the same check.
            if (combo == null) return;
            float side = combo["standSide"];
            clashPoint = Frame(side, -combo["clashDistance"], 0f);
            // Example: standDistance 8, clashDistance 2, charge 0.9 and clash 1.5 give 6 / 0.6 ×
            // 1.1 = 11 per second. The 0.1 floor keeps a zero or reversed window from dividing by
            // zero or going negative.
            chargeSpeed = (combo["standDistance"] - combo["clashDistance"])
                / Mathf.Max(0.1f, combo["clash"] - combo["charge"]) * 1.1f;

            // Length of the intro from form to charge; it sets the PairStart playback and scales
            // the anim progress in FixedUpdate.
            startDuration = combo["charge"] - combo["form"];

            Afterimage.Spawn(gameObject, new Color(0.45f, 0.75f, 1f), new Color(0.05f, 0.1f, 0.2f, 0.35f), 0.45f);
            Vector3 spawnPos = Appear(Frame(side, -combo["standDistance"], 0f));
            if (SasukeAssets.chidoriBurstEffect)
                EffectManager.SpawnEffect(SasukeAssets.chidoriBurstEffect,
                    new EffectData { origin = spawnPos + Vector3.up, scale = 0.7f }, false);
            Util.PlaySound(SasukeSounds.chidoriDash, gameObject);

            PlayCrossfade("FullBody, Override", "PairStart", "Roll.playbackRate", startDuration, 0.05f);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (combo == null) return;
            // Progress through the intro: 0 at form and 1 at charge. Example: form 0.3 and charge
            // 1.2 give startDuration 0.9, so at fixedAge 0.75 anim is 0.5, past groundFrom but
            // before groundTo.
            float anim = (fixedAge - combo["form"]) / Mathf.Max(0.1f, startDuration);

            if (!lit && fixedAge >= lightAt)
            {
                lit = true;
                SasukeCast.Get(gameObject).Light(GetModelChildLocator(), SasukeAssets.chidoriPrefab, "ChidoriPoint");
                Util.PlaySound(SasukeSounds.bladeCrackle, gameObject);
            }

            // Fires once the intro is about 28% done; ground arcs then run until it is 5/6 done.
            if (!grounded && anim >= groundFrom) Ground();

            if (grounded && anim < groundTo && fixedAge >= nextArc)
            {
                // Ground arcs use a fixed 0.09 s cadence rather than arcInterval.
                nextArc = fixedAge + 0.09f;
                Vector3 hand = Hand();
                LightningBolt.Create(hand, Kizuna.Ground(hand + UnityEngine.Random.insideUnitSphere * 1.2f, 1f, 2f), 0.05f, 0.1f, false, false);
            }

            if (Passed("charge")) Charge();
            if (Passed("clash")) {
                // The clash playback length is the clash-to-thrust span scaled by 36/30. The dash
                // trail is released here because the dash ends at clash.
                PlayCrossfade("FullBody, Override", "PairClash", "Roll.playbackRate", (combo["thrust"] - combo["clash"]) * 36f / 30f, 0.05f);
                Util.PlaySound(SasukeSounds.kirinCast, gameObject);
                ReleaseTrail();
            }
            if (Passed("thrust")) Thrust();
            if (Passed("burst")) Burst();

            // Sasuke moves only during the charge-to-clash dash; at all other times Hold keeps him
            // in place. Face turns him to the combo's forward every tick.
            if (fixedAge >= combo["charge"] && fixedAge < combo["clash"])
            {
                MoveToward(clashPoint, chargeSpeed);
                if (fixedAge >= nextAfterimage)
                {
                    nextAfterimage = fixedAge + 0.07f;
                    Afterimage.Spawn(gameObject, new Color(0.45f, 0.75f, 1f), new Color(0.05f, 0.1f, 0.2f, 0.35f), 0.3f);
                }
            }
            else Hold();
            Face(forward);

            if (fixedAge >= combo["clash"] && fixedAge < combo["thrust"] && fixedAge >= nextArc)
            {
                nextArc = fixedAge + arcInterval;
                Vector3 hand = Hand();
                Transform point = PartnerChild("RasenganPoint");
                // The arc aims at the partner's RasenganPoint child when it exists, otherwise at a
                // point 1.2 ahead of the hand.
                Vector3 target = point ? point.position : hand + forward * 1.2f;
                LightningBolt.Create(hand, target, arcInterval, 0.1f, true, false);
                LightningBolt.Create(hand, hand + forward * 1.2f + UnityEngine.Random.insideUnitSphere * 0.6f,
                    domeBoltInterval, 0.08f, false, false);
            }

            if (fixedAge >= combo["thrust"] && fixedAge < combo["burst"] && fixedAge >= nextArc)
            {
                nextArc = fixedAge + 0.04f;
                // u runs from 0 to 1 between thrust and burst. Reach grows from 15% to 85% of the
                // radius and bolt life from 0.08 to 0.33 s; for example, radius 10 and u 0.5 give
                // reach 5.
                float u = Mathf.Clamp01((fixedAge - combo["thrust"]) / (combo["burst"] - combo["thrust"]));
                Vector3 ball = target + Vector3.up * 1.2f;
                float reach = combo.radius * Mathf.Lerp(0.15f, 0.85f, u);
                LightningBolt.Create(ball, ball + UnityEngine.Random.onUnitSphere * reach,
                    0.08f + 0.25f * u, 0.12f, false, false);
            }
        }

        /// <summary>
        /// Falls back to the body's core when the model has no ChidoriPoint child.
        /// </summary>
        private Vector3 Hand() { Transform t = FindModelChild("ChidoriPoint"); return t ? t.position : characterBody.corePosition; }

        private void Ground()
        {
            grounded = true;
            if (SasukeAssets.kirinMarkEffect)
            {
                // Mark energy scales with the intro length; for example, startDuration 1.17 gives
                // 0.65.
                float energy = 65f / 117f * startDuration;
                EffectManager.SpawnEffect(SasukeAssets.kirinMarkEffect,
                    new EffectData { origin = Kizuna.Ground(Hand(), 1f, 2f), scale = 1.6f, genericFloat = energy }, false);
            }
            Util.PlaySound(SasukeSounds.bladeLightningHit, gameObject);
        }

        private void Charge()
        {
            // The dash animation length is the charge-to-clash span stretched by the same 1.1
            // factor as chargeSpeed, and arcInterval doubles as the 0.06 s blend.
            PlayCrossfade("FullBody, Override", "PairCharge",
                "Roll.playbackRate", (combo["clash"] - combo["charge"]) * 1.1f, arcInterval);
            Util.PlaySound(SasukeSounds.chidoriDash, gameObject);
            Transform chest = FindModelChild("Chest");
            if (chest && SasukeAssets.dashTrailPrefab) {
                // Parented to the chest so the trail follows the dash until ReleaseTrail detaches
                // it at clash.
                trail = Object.Instantiate(SasukeAssets.dashTrailPrefab, chest);
                trail.transform.localPosition = Vector3.zero;
            }
        }

        private void Thrust()
        {
            PlayCrossfade("FullBody, Override", "PairHold", 0.1f);
            SasukeCast cast = GetComponent<SasukeCast>();
            // Removes the Chidori that FixedUpdate lit, now that the thrust has landed.
            if (cast) cast.Clear();
            Util.PlaySound(SasukeSounds.kirinStrike, gameObject);
        }

        private void Burst()
        {
            // Set before the authority check, so every instance uses the longer exit blend.
            burst = true;
            PlayCrossfade("FullBody, Override", "PairEnd", "Roll.playbackRate", combo.duration - combo["burst"] + 0.4f, 0.08f);

            bool fire = Nature.BladeNature.IsFire(gameObject);

            if (isAuthority)
            {
                // Stun1s is OR'd onto GenericSpecial. Fire nature adds burning and swaps the
                // current mark for the fire mark.
                DamageTypeCombo typed = DamageTypeCombo.GenericSpecial;
                typed.damageType |= DamageType.Stun1s;
                if (fire) typed = SasukeDamage.Burning(typed);
                BlastAttack blast = FinalBlast(typed);
                blast.baseForce = 600f;
                KizunaMarks.Mark(blast, KizunaMarks.longStun);
                if (fire) SasukeDamage.MarkFire(blast);
                else SasukeDamage.MarkKizunaCurrent(blast);
                blast.Fire();
            }

            Vector3 ball = target + Vector3.up * 1.2f;
            if (SasukeAssets.boltImpactEffect)
                EffectManager.SpawnEffect(SasukeAssets.boltImpactEffect,
                    new EffectData { origin = target, start = target + Vector3.up * 30f, scale = 5f }, false);
            if (SasukeAssets.chidoriBurstEffect)
                EffectManager.SpawnEffect(SasukeAssets.chidoriBurstEffect,
                    new EffectData { origin = ball, scale = combo.radius * 0.5f }, false);
            if (fire && SasukeAssets.fireBlastEffect)
                EffectManager.SpawnEffect(SasukeAssets.fireBlastEffect,
                    new EffectData { origin = ball, scale = combo.radius * 0.45f }, false);

            float spin = UnityEngine.Random.Range(0f, 360f);
            for (int i = 0; i < burstBolts; i++)
            {
                // Nine bolts 40 degrees apart around the up axis, with a random starting angle.
                // Each ends 75–100% of the radius from target and 0.2 above the point
                // Kizuna.Ground returns.
                Vector3 dir = Quaternion.AngleAxis(spin + 360f * i / burstBolts, Vector3.up) * forward;
                Vector3 end = Kizuna.Ground(target + dir * combo.radius * UnityEngine.Random.Range(0.75f, 1f), 3f, 6f) + Vector3.up * 0.2f;
                LightningBolt.Create(ball, end, 0.35f, 0.35f, false, false);
            }
            Util.PlaySound(SasukeSounds.kirinStrike, gameObject);
            Util.PlaySound(SasukeSounds.chidoriBlast, gameObject);
            // The shake reaches four times the blast radius.
            ShakeEmitter.CreateSimpleShakeEmitter(target, new Wave { amplitude = 4f, frequency = 28f }, 0.5f, combo.radius * 4f, true);
        }

        private void ReleaseTrail()
        {
            if (!trail) return;
            // Detached with its world position kept, so the existing trail fades in place. It is
            // destroyed after the trail's lifetime plus 0.1 s, or after 0.5 s when there is no
            // TrailRenderer. Clearing the field turns the later call from OnExit into a no-op.
            trail.transform.SetParent(null, true);
            TrailRenderer tr = trail.GetComponent<TrailRenderer>();
            if (tr) tr.emitting = false;
            Object.Destroy(trail, tr ? tr.time + 0.1f : 0.5f);
            trail = null;
        }

        public override void OnExit()
        {
            // Repeats the Thrust clear and the trail release so that an interrupted state still
            // removes both. The return blend is 0.3 s after a burst and 0.2 s otherwise.
            SasukeCast cast = GetComponent<SasukeCast>();
            if (cast) cast.Clear();
            ReleaseTrail();
            PlayCrossfade("FullBody, Override", "BufferEmpty", burst ? 0.3f : 0.2f);
            base.OnExit();
        }
    }
}
