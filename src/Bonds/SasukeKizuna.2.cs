/*
 * Connects Sasuke to the Kizuna bond system and holds the server-side reactions that involve
 * partners. Init registers the body, its combo parts and their entity states, the valley actor and
 * two signal listeners. The other public methods are called from elsewhere to raise Sasuke's
 * signals or to ask whether partners change a result. Partner checks go through Kizuna.Partners
 * and Kizuna.Check, so each effect applies only while the matching bonded body is present. The
 * only shared state is a per-place cooldown for lightning-rod strikes, cleared at each server
 * stage start.
 */
using System.Collections.Generic;
using KizunaMod;
using RoR2;
using RoR2.Orbs;
using UnityEngine;
using UnityEngine.Networking;
using EntityStates;
using SasukeShippudenMod.Forms;
using SasukeShippudenMod.Modules;
using SasukeShippudenMod.Survivors.SasukeShippuden.Components;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Bonds
{
    internal static class SasukeKizuna
    {
        private const float sealPerCharge = 5f;
        private const float meditationRange = 40f;
        private const float meditationDrain = 0.2f;
        private const float rodRange = 15f;
        private const float rodReach = 20f;
        private const float rodDamageCoefficient = 1.5f;
        private const float rodInterval = 0.4f;

        /// <summary>
        /// Last Time.fixedTime a rod bolt left each kunai position, keyed by the exact Vector3;
        /// only LightningRod reads and writes it.
        /// </summary>
        private static readonly Dictionary<Vector3, float> lastRodStrike = new Dictionary<Vector3, float>();

        public static void Init(AssetBundle assetBundle)
        {
            GameObject charge = Asset.LoadEffect(assetBundle, "KizunaChargeSasuke", true);
            if (charge)
            {
                // The charge effect lasts 1.2 s and stays at its given origin instead of following
                // a referenced transform.
                charge.GetComponent<DestroyOnTimer>().duration = 1.2f;
                charge.GetComponent<EffectComponent>().positionAtReferencedTransform = false;
            }

            Kizuna.RegisterCharacter("SasukeShippudenBody", FormController.Shown, charge);

            Kizuna.RegisterPart<RasenganChidoriSasuke>("RasenganChidori", "SasukeShippudenBody");
            Kizuna.RegisterPart<HawkCrossCutSasuke>("HawkCrossCut", "SasukeShippudenBody");
            Kizuna.RegisterPart<GoemonSasuke>("Goemon", "SasukeShippudenBody");
            Kizuna.RegisterPart<LightningCageSasuke>("LightningCage", "SasukeShippudenBody");
            Modules.Content.AddEntityState(typeof(RasenganChidoriSasuke));
            Modules.Content.AddEntityState(typeof(HawkCrossCutSasuke));
            Modules.Content.AddEntityState(typeof(GoemonSasuke));
            Modules.Content.AddEntityState(typeof(LightningCageSasuke));
            Kizuna.RegisterPart<WindAndFireSasuke>("WindAndFire", "SasukeShippudenBody");
            Kizuna.RegisterPart<ChibakuKirinSasuke>("ChibakuKirin", "SasukeShippudenBody");
            Modules.Content.AddEntityState(typeof(WindAndFireSasuke));
            Modules.Content.AddEntityState(typeof(ChibakuKirinSasuke));
            SasukeValley.Register();

            Kizuna.On("NarutoSage.EnergyGained", OnSageEnergyGained);
            Kizuna.On("NarutoSixPaths.ShurikenHit", OnSixPathsShuriken);
            // Emptied at each server stage start, so cooldowns from earlier kunai places do not
            // carry over.
            Stage.onServerStageBegin += _ => lastRodStrike.Clear();
        }

        public static bool BlackFlames(CharacterBody sasuke, CharacterBody victim)
        {
            // True when the victim carries a partner's burning mark and that same partner is
            // bonded; a Mangekyou burn with only a Rinnegan partner does not count.
            if (Kizuna.Check("SasukeMangekyou.Burning", victim)
                    && Kizuna.Partners(sasuke, "SasukeMangekyouBody").Count > 0) return true;
            return Kizuna.Check("SasukeRinnegan.Burning", victim)
                && Kizuna.Partners(sasuke, "SasukeRinneganBody").Count > 0;
        }

        private static void OnSixPathsShuriken(Kizuna.Signal signal)
        {
            if (!signal.source || !signal.other) return;
            // Each Sasuke bonded to the shuriken thrower gains heat equal to the signal value, but
            // only if the target burns from his own flames or from a partner's black flames.
            foreach (CharacterBody sasuke in Kizuna.Partners(signal.source, "SasukeShippudenBody"))
                if (SasukeShippudenSurvivor.Burning(signal.other) || BlackFlames(sasuke, signal.other))
                    Heat.Add(sasuke, signal.value);
        }

        public static void KirinCalled(CharacterBody sasuke, Vector3 center, int bolts)
        {
            // The bolt count travels as the signal value.
            Kizuna.Raise("SasukeShippuden.Kirin", new Kizuna.Signal { source = sasuke, point = center, value = bolts });
        }

        public static void OnHit(DamageReport report)
        {
            // Runs only on the server and ignores friendly hits and reports without a victim body.
            if (!NetworkServer.active || report?.damageInfo == null || !report.victimBody
                || report.attackerTeamIndex == report.victimTeamIndex) return;
            DamageInfo info = report.damageInfo;
            CharacterBody sasuke = report.attackerBody;

            // The finisher is recognised as a primary-source hit whose force is within 1 of 800,
            // and only when the victim survives it.
            if (report.victim.alive && (info.damageType.damageSource & DamageSource.Primary) != 0
                && Mathf.Abs(info.force.magnitude - 800f) < 1f)
                Kizuna.Raise("SasukeShippuden.FinisherHit", new Kizuna.Signal
                {
                    source = sasuke, other = report.victimBody, point = report.victimBody.corePosition
                });

            if (SasukeDamage.IsCurrent(info)) LightningRod(sasuke, report.victim, info.crit);
        }

        private static void LightningRod(CharacterBody sasuke, HealthComponent victim, bool crit)
        {
            if (!victim || !victim.body || !OrbManager.instance) return;
            Vector3 start = victim.body.corePosition;

            // Vector3.zero serves as the value meaning that no kunai qualified.
            Vector3 best = Vector3.zero;
            float bestSqr = rodRange * rodRange;
            // Searches every Minato partner's kunai places for the nearest one within 15 m of the
            // victim, skipping any place that fired within the last 0.4 s. Strict less-than keeps
            // the first of equally near places.
            foreach (CharacterBody partner in Kizuna.Partners(sasuke, "MinatoBody"))
                foreach (Vector3 place in Kizuna.Places("Minato.Kunai", partner))
                {
                    float sqr = (place - start).sqrMagnitude;
                    if (sqr >= bestSqr) continue;
                    if (lastRodStrike.TryGetValue(place, out float stamp) && Time.fixedTime - stamp < rodInterval) continue;
                    bestSqr = sqr; best = place;
                }
            if (best == Vector3.zero) return;

            // The bolt leaves the kunai with no bounces, deals 1.5× Sasuke's damage (damage 12
            // gives 18) and may pick a target within 20 m.
            LightningOrb orb = new LightningOrb
            {
                origin = best,
                damageValue = sasuke.damage * rodDamageCoefficient,
                isCrit = crit,
                bouncesRemaining = 0,
                teamIndex = sasuke.teamComponent ? sasuke.teamComponent.teamIndex : TeamIndex.None,
                attacker = sasuke.gameObject,
                procCoefficient = 0.5f,
                lightningType = LightningOrb.LightningType.Ukulele,
                damageColorIndex = DamageColorIndex.Bleed,
                range = rodReach,
            };
            // Listing the victim as already bounced makes the rod strike someone else.
            orb.bouncedObjects = new List<HealthComponent> { victim };
            HurtBox hit = orb.PickNextTarget(best);
            if (!hit) return;
            // Stamped only after a target is found, so a place with no one in reach can try again
            // on the next hit.
            lastRodStrike[best] = Time.fixedTime;
            orb.target = hit;
            OrbManager.instance.AddOrb(orb);
            if (SasukeAssets.boltImpactEffect)
                EffectManager.SpawnEffect(SasukeAssets.boltImpactEffect,
                    new EffectData { origin = best, start = start, scale = 1f }, true);
        }

        public static void FinisherThrown(CharacterBody sasuke)
        {
            // Server only; the signal carries Sasuke and his core position.
            if (NetworkServer.active && sasuke) Kizuna.Raise("SasukeShippuden.Finisher", sasuke, sasuke.corePosition);
        }

        private static void OnSageEnergyGained(Kizuna.Signal signal)
        {
            if (!signal.source) return;
            GameObject streak = Kizuna.Shared("NarutoSage.EnergyStreak");
            foreach (CharacterBody body in Kizuna.Partners(signal.source, "SasukeShippudenBody"))
            {
                // Each bonded Sasuke gains 5 form gauge per Sage energy gain, with a streak drawn
                // from the Naruto source to him.
                FormGauge.Add(body, sealPerCharge);
                if (streak) EffectManager.SpawnEffect(streak,
                    new EffectData { origin = body.corePosition, start = signal.source.corePosition }, true);
            }
        }

        public static float SealDrain(CharacterBody sasuke)
        {
            // Returns 0.2 when any bonded NarutoSage body within 40 m is meditating, otherwise 1;
            // the distance is compared squared, against 1600.
            foreach (CharacterBody naruto in Kizuna.Partners(sasuke, "NarutoSageBody"))
                if ((naruto.corePosition - sasuke.corePosition).sqrMagnitude <= meditationRange * meditationRange
                    && Kizuna.Check("NarutoSage.Meditating", naruto)) return meditationDrain;
            return 1f;
        }

        public static bool AmaterasuUnder(CharacterBody sasuke, Vector3 center, float radius)
        {
            // Needs a Mangekyou partner before scanning, then returns on the first living burning
            // body inside the region.
            if (Kizuna.Partners(sasuke, "SasukeMangekyouBody").Count == 0) return false;
            float sqr = radius * radius;
            foreach (CharacterBody body in CharacterBody.readOnlyInstancesList)
            {
                if (!body || !body.healthComponent || !body.healthComponent.alive) continue;
                Vector3 delta = body.corePosition - center;
                // Halving the vertical offset stretches the region to twice the radius up and
                // down; for example, with radius 5 a body 8 above still counts, since its scaled
                // offset is 4.
                delta.y *= 0.5f;
                if (delta.sqrMagnitude <= sqr && Kizuna.Check("SasukeMangekyou.Burning", body)) return true;
            }
            return false;
        }
    }
}
