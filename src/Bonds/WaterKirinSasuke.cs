/*
 * Runs a timed combo that lights a storm over the target, uses the partner's dragon anchor as the
 * source of arcs and sky bolts, detonates at impact, electrifies a widening flood, and ends with a
 * charged blade slash. OnEnter places the character and fixes the apex and cloud points.
 * FixedUpdate then compares fixedAge with the named times in combo and calls each step method, and
 * the charged flag holds back the bolt and arc phases until Charge runs. Effects play on every
 * instance, while each BlastAttack is fired only where isAuthority holds. The dragon light and
 * blade current are destroyed at Impact or Burst, or in OnExit if still alive.
 */
using System.Collections.Generic;
using EntityStates;
using KizunaMod;
using RoR2;
using RoR2.Projectile;
using SasukeShippudenMod.Modules;
using SasukeShippudenMod.Survivors.SasukeShippuden.Components;
using UnityEngine;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Bonds
{
    //Water and Kirin (Suiton: Suiryuudan no Jutsu plus Raiton: Kirin).
    public class WaterKirinSasuke : KizunaPart, IChidoriState
    {
        /// <summary>
        /// Point the dragon effect reaches and the charge strike lands on; fixed once in OnEnter
        /// and the last fallback for DragonPoint when no dragon or bones remain.
        /// </summary>
        private Vector3 apex;
        /// <summary>
        /// Computed alongside apex; origin of the cloud effect and start of the dragon and strike
        /// effects.
        /// </summary>
        private Vector3 clouds;
        private Transform dragon;
        private GameObject dragonLight;
        private GameObject bladeCurrent;
        /// <summary>
        /// Set only by Charge; until then FixedUpdate fires no down bolts and no arcs.
        /// </summary>
        private bool charged;
        /// <summary>
        /// Next fixedAge at which Arc may run; starts at zero, so the first arc comes on the first
        /// tick after charging.
        /// </summary>
        private float nextArc;
        private float nextFloodBolt;
        /// <summary>
        /// Counts of down bolts and flood blows already fired; each also supplies the next 1-based
        /// index passed to DownBolt or FloodBlow.
        /// </summary>
        private int boltsDone;
        private int floodDone;

        /// <summary>
        /// Filled once by Charge; entries destroyed later are pruned in DragonPoint.
        /// </summary>
        private readonly List<Transform> dragonBones = new List<Transform>();

        private const float arcGap = 0.04f;
        private const float floodBoltGap = 0.06f;
        /// <summary>
        /// Number of legs Ring draws, spaced 360 / 8 = 45 degrees apart.
        /// </summary>
        private const int ringBolts = 8;

        public override void OnEnter()
        {
            base.OnEnter();
            // Without combo data there are no times to follow, so the state does nothing;
            // FixedUpdate returns on the same check.
            if (combo == null) return;

            Afterimage.Spawn(gameObject, new Color(0.45f, 0.75f, 1f), new Color(0.05f, 0.1f, 0.2f, 0.35f), 0.45f);
            Vector3 side = Appear(Frame(combo["sasukeSide"], -combo["standDistance"]));
            if (SasukeAssets.chidoriBurstEffect)
                EffectManager.SpawnEffect(SasukeAssets.chidoriBurstEffect, new EffectData { origin = side + Vector3.up, scale = 0.7f }, false);
            Util.PlaySound(SasukeSounds.chidoriDash, gameObject);

            apex = KizunaCombos.IceDragonApex(combo, target, forward);
            clouds = KizunaCombos.WaterKirinClouds(combo, target, forward);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (combo == null) return;

            Hold();
            Face(target - characterBody.footPosition);

            // Charge clears the SasukeCast that Kirin lights.
            if (Passed("kirin")) Kirin();
            if (Passed("charge")) Charge();

            //Bolts land while the dragon is held over the target.
            int boltTotal = Mathf.Max(1, Mathf.RoundToInt(combo["boltTicks"]));
            // Slots split the charge-to-dive window evenly and each bolt lands mid-slot: charge
            // 1.0, dive 2.0 and boltTicks 4 give a gap of 0.25 and bolts at 1.125, 1.375, 1.625
            // and 1.875. The while loop catches up when one tick passes several midpoints, and
            // boltTicks below 0.5 still yields one bolt.
            float boltGap = (combo["dive"] - combo["charge"]) / boltTotal;
            while (charged && boltsDone < boltTotal && fixedAge >= combo["charge"] + boltGap * (boltsDone + 0.5f)) DownBolt(++boltsDone);

            // Arcs crackle over the dragon every arcGap seconds from charging until impact.
            if (charged && fixedAge < combo["impact"] && fixedAge >= nextArc) Arc();
            if (Passed("impact")) Impact();

            // Flood blows use the same mid-slot scheme over the flood-to-burst window, and unlike
            // the bolts they do not wait for charged.
            int floodTotal = Mathf.Max(1, Mathf.RoundToInt(combo["floodTicks"]));
            float floodGap = (combo["burst"] - combo["flood"]) / floodTotal;
            while (floodDone < floodTotal && fixedAge >= combo["flood"] + floodGap * (floodDone + 0.5f)) FloodBlow(++floodDone);
            if (fixedAge >= combo["flood"] && fixedAge < combo["burst"] && fixedAge >= nextFloodBolt) FloodBolt();

            if (Passed("leap")) ChargeBlade();
            if (Passed("burst")) Burst();
        }

        //The jutsu, the seals and the voice: the lightning masses above, the dragon rising out of them.
        private void Kirin()
        {
            PlayAnimation("Gesture, Override", "KirinCast", "ThrowBomb.playbackRate", 0.9f);
            Util.PlaySound(SasukeSounds.kirinCast, gameObject);
            Util.PlaySound(SasukeSounds.kirinRoar, gameObject);
            StormVoice.Say(gameObject, SasukeVoiceLines.Kirin, 1f, true);

            // Through genericFloat, the dragon effect is given the time until the charge step, and
            // the cloud effect the span from kirin to impact plus 0.4 seconds.
            float chargeSpan = combo["charge"] - combo["kirin"];
            if (SasukeAssets.kirinCloudEffect)
                EffectManager.SpawnEffect(SasukeAssets.kirinCloudEffect, new EffectData { origin = clouds, scale = combo.radius, genericFloat = combo["impact"] - combo["kirin"] + 0.4f }, false);
            if (SasukeAssets.kirinDragonEffect)
                EffectManager.SpawnEffect(SasukeAssets.kirinDragonEffect, new EffectData { origin = apex, start = clouds, scale = combo.radius * 0.7f, genericFloat = chargeSpan }, false);

            // Lights the chidori at this character's ChidoriPoint; Charge and OnExit clear it
            // through the same SasukeCast component.
            SasukeCast.Get(gameObject).Light(GetModelChildLocator(), SasukeAssets.chidoriPrefab, "ChidoriPoint");
        }

        //The dragon takes shape: the storm strikes down and the bolts start stitching.
        private void Charge()
        {
            charged = true;
            PlayCrossfade("Gesture, Override", "BufferEmpty", 0.2f);
            SasukeCast cast = GetComponent<SasukeCast>();
            if (cast) cast.Clear();

            if (SasukeAssets.kirinStrikeEffect)
                EffectManager.SpawnEffect(SasukeAssets.kirinStrikeEffect, new EffectData { origin = apex, start = clouds, scale = combo.radius * 0.6f }, false);
            if (SasukeAssets.kirinStrikeSound)
                EffectManager.SimpleSoundEffect(SasukeAssets.kirinStrikeSound.index, apex, false);
            ShakeEmitter.CreateSimpleShakeEmitter(apex, new Wave { amplitude = 4f, frequency = 30f, cycleOffset = 0f }, 0.4f, combo.radius * 5f, true);

            // The dragon comes from the partner's anchor. With no partner or no anchor, the step
            // ends after the strike effects, leaving no light and no bones, so DragonPoint falls
            // back to apex.
            dragon = Kizuna.Anchor(partner ? partner.gameObject : null, "Dragon");
            if (!dragon) return;
            //All the frame links of the dragon model are candidates to flash from.
            foreach (Transform bone in dragon.GetComponentsInChildren<Transform>())
                if (bone.name.StartsWith("Frame")) dragonBones.Add(bone);

            // Parented to the dragon so it follows it; Arc flickers its intensity, and Impact or
            // OnExit destroys it.
            dragonLight = new GameObject("SasukeWaterKirinLight");
            dragonLight.transform.SetParent(dragon, false);
            Light light = dragonLight.AddComponent<Light>();
            light.type = LightType.Point;
            light.color = SkyBolts.boltColor;
            light.range = 16f;
            light.intensity = 4f;
        }

        //A point somewhere along the dragon, refreshed every stroke.
        private Vector3 DragonPoint()
        {
            // Walks backwards so that RemoveAt does not shift entries still to be checked; Unity's
            // null check drops bones destroyed since Charge.
            for (int i = dragonBones.Count - 1; i >= 0; i--) if (!dragonBones[i]) dragonBones.RemoveAt(i);
            // With no bones left, it uses the dragon's own position, or apex when the dragon is
            // gone too.
            if (dragonBones.Count == 0) return dragon ? dragon.position : apex;
            return dragonBones[UnityEngine.Random.Range(0, dragonBones.Count)].position;
        }

        private void Arc()
        {
            nextArc = fixedAge + arcGap;
            Vector3 from = DragonPoint();
            Vector3 to = DragonPoint();
            // Both picks can hit the same bone, so ends under one unit apart get the end pushed
            // 2.5 units in a random direction to keep the arc visible.
            if ((from - to).sqrMagnitude < 1f) to = from + UnityEngine.Random.onUnitSphere * 2.5f;
            LightningBolt.Create(from, to, 0.22f, 0.12f, false);
            if (dragonLight)
            {
                Light light = dragonLight.GetComponent<Light>();
                if (light) light.intensity = UnityEngine.Random.Range(2.5f, 6f);
            }
        }

        //A sky bolt every stretch, landing around the target.
        private void DownBolt(int index)
        {
            Vector3 from = DragonPoint();
            // Landing spots turn 120 degrees per index at 1.5 units from the target, so bolts 1, 2
            // and 3 land at 120, 240 and 360 degrees from forward, and later bolts repeat those
            // three spots.
            Vector3 to = Kizuna.Ground(target + Quaternion.Euler(0f, 120f * index, 0f) * forward * 1.5f);
            SkyBolt.Spawn(from, to, 0.45f, 0.8f, 0.3f, 1.1f, SkyBolts.boltColor);
            if (SasukeAssets.boltImpactEffect)
                EffectManager.SpawnEffect(SasukeAssets.boltImpactEffect, new EffectData { origin = to, start = from, scale = 2.2f }, false);
            if (SasukeAssets.boltSound)
                EffectManager.SimpleSoundEffect(SasukeAssets.boltSound.index, to, false);

            // Everything above is visual and runs on every instance; only the authority applies
            // damage.
            if (!isAuthority) return;
            BlastAttack blast = FinalBlast(DamageTypeCombo.GenericSpecial);
            blast.position = to + Vector3.up;
            blast.radius = 6f;
            blast.baseDamage = damageStat * combo["boltDamage"];
            blast.baseForce = 0f;
            blast.procCoefficient = 0.6f;
            blast.Fire();
        }

        //The blow itself: every bolt at once around the strike, the dragon gone.
        private void Impact()
        {
            // Clearing the field after destroying the light leaves OnExit nothing to remove.
            if (dragonLight) Destroy(dragonLight);
            dragonLight = null;

            if (SasukeAssets.chidoriBurstEffect)
                EffectManager.SpawnEffect(SasukeAssets.chidoriBurstEffect, new EffectData { origin = target + Vector3.up, scale = combo["impactRadius"] * 0.5f }, false);
            Ring(combo["impactRadius"]);
            if (SasukeAssets.kirinStrikeSound)
                EffectManager.SimpleSoundEffect(SasukeAssets.kirinStrikeSound.index, target, false);
            if (!isAuthority) return;
            // Unlike the bolts, this blast leaves position as FinalBlast set it and adds a
            // one-second stun and 400 force over impactRadius.
            BlastAttack blast = FinalBlast(DamageTypeCombo.GenericSpecial | DamageType.Stun1s);
            blast.radius = combo["impactRadius"];
            blast.baseDamage = damageStat * combo["impactDamage"];
            blast.baseForce = 400f;
            blast.Fire();
        }

        //Short legs reaching out along the ring for the wider part of the area.
        private void Ring(float reach)
        {
            // Legs start one unit above the target and end on grounded points at 80% of reach.
            Vector3 core = target + Vector3.up;
            for (int i = 0; i < ringBolts; i++)
            {
                // Each angle is i times 45 degrees plus 10: with reach 10, the eight legs end 8
                // units out at 10, 55, 100 and so on up to 325 degrees.
                Vector3 leg = Kizuna.Ground(target + Quaternion.Euler(0f, i * 360f / ringBolts + 10f, 0f) * forward * reach * 0.8f);
                LightningBolt.Create(core, leg + Vector3.up * 0.2f, 0.3f, 0.3f, false);
            }
        }

        //The current spreads across the water, reaching further as it runs.
        private void FloodBolt()
        {
            nextFloodBolt = fixedAge + floodBoltGap;
            // The elapsed share of the flood-to-burst window, clamped to 0..1, with the window
            // floored at 0.1 seconds so it never divides by zero.
            float reached = Mathf.Clamp01((fixedAge - combo["flood"]) / Mathf.Max(0.1f, combo["burst"] - combo["flood"]));
            // The square root makes the spread fast at first: with floodRadius 12, a quarter of
            // the way in gives sqrt 0.25 = 0.5 and a reach of 2 + 10 * 0.5 = 7.
            float reach = Mathf.Lerp(2f, combo["floodRadius"], Mathf.Sqrt(reached));
            Vector3 dir = Quaternion.AngleAxis(UnityEngine.Random.Range(0f, 360f), Vector3.up) * forward;
            Vector3 from = Kizuna.Ground(target + dir * reach) + Vector3.up * 0.25f;
            // The end sits 25 to 60 degrees further round at 60 to 100 percent of the reach; both
            // ends are grounded and lifted 0.25.
            Vector3 to = Kizuna.Ground(target + Quaternion.AngleAxis(UnityEngine.Random.Range(25f, 60f), Vector3.up) * dir * reach * UnityEngine.Random.Range(0.6f, 1f)) + Vector3.up * 0.25f;
            LightningBolt.Create(from, to, 0.2f, 0.15f, false);
        }

        //Every other seam under the water crackles through.
        private void FloodBlow(int index)
        {
            // Sound plays only on odd indices (blows 1, 3, 5 and so on), while damage lands on
            // every blow.
            if (index % 2 == 1) Util.PlaySound(SasukeSounds.bladeLightningHit, gameObject);
            if (!isAuthority) return;
            BlastAttack blast = FinalBlast(DamageTypeCombo.GenericSpecial);
            // Each blow covers the whole floodRadius at once with no force; the growing reach in
            // FloodBolt only affects the lightning drawn.
            blast.radius = combo["floodRadius"];
            blast.baseDamage = damageStat * combo["floodDamage"];
            blast.baseForce = 0f;
            blast.procCoefficient = 0.5f;
            blast.Fire();
        }

        //The partner's blade takes its current.
        private void ChargeBlade()
        {
            // Without the partner's Blade, no current is attached and the bolt aims at
            // PartnerCore(target) instead.
            Transform blade = PartnerChild("Blade");
            if (blade && SasukeAssets.bladeCurrentPrefab)
            {
                // A zero local pose under the blade makes the current ride it; Burst or OnExit
                // destroys it.
                bladeCurrent = UnityEngine.Object.Instantiate(SasukeAssets.bladeCurrentPrefab, blade);
                bladeCurrent.transform.localPosition = Vector3.zero;
                bladeCurrent.transform.localRotation = Quaternion.identity;
            }
            Transform point = FindModelChild("ChidoriPoint");
            LightningBolt.Create(point ? point.position : characterBody.corePosition, blade ? blade.position : PartnerCore(target), 0.3f, 0.35f, false);
            Util.PlaySound(SasukeSounds.bladeCrackle, gameObject);
        }

        //The slash into the water itself.
        private void Burst()
        {
            if (bladeCurrent) Destroy(bladeCurrent);
            bladeCurrent = null;

            if (isAuthority)
            {
                BlastAttack blast = FinalBlast(DamageTypeCombo.GenericSpecial | DamageType.Stun1s);
                blast.baseForce = 1000f;
                // The final blast carries KizunaMarks.longStun on top of the one-second stun and
                // force 1000.
                KizunaMarks.Mark(blast, KizunaMarks.longStun);
                blast.Fire();
            }
            if (SasukeAssets.chidoriBurstEffect)
                EffectManager.SpawnEffect(SasukeAssets.chidoriBurstEffect, new EffectData { origin = target + Vector3.up, scale = combo.radius * 0.5f }, false);
            // Here the ring uses the combo's radius, where Impact used impactRadius.
            Ring(combo.radius);
            Util.PlaySound(SasukeSounds.chidoriBlast, gameObject);
            if (SasukeAssets.kirinStrikeSound)
                EffectManager.SimpleSoundEffect(SasukeAssets.kirinStrikeSound.index, target, false);
        }

        public override void OnExit()
        {
            // Removes anything still alive if the state ends before Impact or Burst did so, then
            // resets both animation layers this state used.
            if (dragonLight) Destroy(dragonLight);
            if (bladeCurrent) Destroy(bladeCurrent);
            SasukeCast cast = GetComponent<SasukeCast>();
            if (cast) cast.Clear();
            PlayCrossfade("Gesture, Override", "BufferEmpty", 0.1f);
            PlayCrossfade("FullBody, Override", "BufferEmpty", 0.3f);
            base.OnExit();
        }
    }
}
