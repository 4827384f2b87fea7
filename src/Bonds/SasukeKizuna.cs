/*
 * Connects the Sasuke survivor to the Kizuna partner system. Init registers the body, its combo
 * parts and entity states, and a valley actor. It also subscribes to three partner signals,
 * creates two hidden buffs and shares an effect. Each signal handler walks the Sasuke partners of
 * the signal's source, adds to their form gauge, heat or black-blade buff, and draws a thread to
 * each partner it affects. OnHit takes a damage report and can raise a finisher signal, fire a
 * lightning orb from a nearby partner kunai, and apply the electrified and burn effects.
 * lastRodStrike is shared state and is emptied at each server stage start.
 */
using System.Collections.Generic;
using KizunaMod;
using RoR2;
using RoR2.Orbs;
using SasukeShippudenMod.Forms;
using SasukeShippudenMod.Modules;
using SasukeShippudenMod.Survivors.SasukeShippuden;
using SasukeShippudenMod.Survivors.SasukeShippuden.Components;
using UnityEngine;
using UnityEngine.Networking;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Bonds
{
    static class SasukeKizuna
    {
        /// <summary>
        /// When Sasuke is out of form, each partner art hit adds this much seal to the gauge.
        /// </summary>
        const float sealPerArt = 8f;
        /// <summary>
        /// When Sasuke is in form, each partner art hit refunds this many seconds of form drain
        /// instead.
        /// </summary>
        const float formSecondsPerArt = 1f;
        const float blackBladeRange = 30f;
        const float blackBladeDuration = 6f;
        const float electrifiedDuration = 3f;
        private const float meditationRange = 40f;
        private const float meditationDrain = 0.2f;

        public static BuffDef blackBladeBuff;
        public static BuffDef electrifiedBuff;

        /// <summary>
        /// Returns 0.2 if any Naruto sage partner within 40 units is meditating, otherwise 1. The
        /// check uses squared distances, so 40 becomes 1600.
        /// </summary>
        public static float SealDrain(CharacterBody sasuke)
        {
            foreach (CharacterBody naruto in Kizuna.Partners(sasuke, "NarutoSageBody"))
                if ((naruto.corePosition - sasuke.corePosition).sqrMagnitude <= meditationRange * meditationRange
                    && Kizuna.Check("NarutoSage.Meditating", naruto)) return meditationDrain;
            return 1f;
        }

        public static void Init(AssetBundle assetBundle)
        {
            // The tweaks below run only if the effect loaded.
            var chargeEffect = Asset.LoadEffect(assetBundle, "KizunaChargeSasuke", true);
            if (chargeEffect)
            {
                // This shortens the effect's life to 1.2 seconds and keeps it at its spawn point
                // instead of following the referenced transform.
                chargeEffect.GetComponent<DestroyOnTimer>().duration = 1.2f;
                chargeEffect.GetComponent<EffectComponent>().positionAtReferencedTransform = false;
            }

            // Every part below is tied to this body name, and each part's state type is also added
            // to content.
            Kizuna.RegisterCharacter("SasukeShippudenBody", Forms.FormController.Shown, chargeEffect);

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
            Kizuna.RegisterPart<MirrorFireballSasuke>("MirrorFireball", "SasukeShippudenBody");
            Modules.Content.AddEntityState(typeof(MirrorFireballSasuke));
            Kizuna.RegisterPart<WaterKirinSasuke>("WaterKirin", "SasukeShippudenBody");
            Modules.Content.AddEntityState(typeof(WaterKirinSasuke));
            SasukeValley.Register();

            Kizuna.On("NarutoSage.ArtHit", OnSageArt);
            Kizuna.On("NarutoSixPaths.ShurikenHit", OnSixPathsShuriken);
            Kizuna.On("SasukeRinnegan.AmaterasuHit", OnRinneganAmaterasu);
            // Kunai positions from the previous stage would leave stale strike cooldowns, so the
            // table is emptied here.
            Stage.onServerStageBegin += stage => lastRodStrike.Clear();

            blackBladeBuff = SasukeShippudenMod.Modules.Content.CreateAndAddBuff("SasukeShippudenBlackBlade", null, new Color(0.35f, 0.1f, 0.45f), false, false);
            blackBladeBuff.isHidden = true;
            electrifiedBuff = SasukeShippudenMod.Modules.Content.CreateAndAddBuff("SasukeShippudenElectrified", null, new Color(0.45f, 0.65f, 1f), false, true);
            electrifiedBuff.isHidden = true;
            // While the buff is active, the shared black-flames effect is shown at the
            // "BladeCenter" child.
            Kizuna.ShowWhile(blackBladeBuff, () => Kizuna.Shared("SasukeRinnegan.BlackFlames"), "BladeCenter", 0.6f);
            // This is false for every body if the buff was never created.
            Kizuna.RegisterCheck("SasukeShippuden.Electrified", body => electrifiedBuff && body.HasBuff(electrifiedBuff));

            Kizuna.Share("SasukeShippuden.Bolt", SasukeAssets.boltImpactEffect);
        }

        /// <summary>
        /// Maps a kunai position to the Time.fixedTime of its last rod strike. Lookups need an
        /// exact Vector3 match.
        /// </summary>
        static readonly Dictionary<Vector3, float> lastRodStrike = new Dictionary<Vector3, float>();

        /// <summary>
        /// In form, the gauge gains drainPerSecond × 1, capped at gaugeMax. For example, drain 5
        /// with gauge 98 and max 100 gives 100. Out of form, the gauge gains 8 through
        /// FormGauge.Add. Partners without a form definition or gauge are skipped.
        /// </summary>
        static void OnSageArt(Kizuna.Signal signal)
        {
            if (!signal.source) return;
            var tick = Kizuna.Shared("NarutoSage.EnergyStreak");
            foreach (var body in Kizuna.Partners(signal.source, "SasukeShippudenBody"))
            {
                var def = FormController.DefinitionOf(body);
                var gauge = FormGauge.Of(body);
                if (def == null || !gauge) continue;
                if (body.HasBuff(def.formBuff))
                    gauge.value = Mathf.Min(gauge.value + def.drainPerSecond * formSecondsPerArt, def.gaugeMax);
                else
                    FormGauge.Add(body, sealPerArt);
                if (tick)
                    EffectManager.SpawnEffect(tick, new EffectData { origin = body.corePosition, start = signal.source.corePosition }, true);
                Kizuna.Thread(signal.source, body);
            }
        }

        public static void Transformed(CharacterBody sasuke)
        {
            Kizuna.Raise("SasukeShippuden.Transformed", sasuke, sasuke ? sasuke.corePosition : Vector3.zero);
        }

        /// <summary>
        /// Only Sasuke partners within 30 units (900 squared) are affected.
        /// </summary>
        static void OnRinneganAmaterasu(Kizuna.Signal signal)
        {
            if (!signal.source || !blackBladeBuff) return;
            foreach (var body in Kizuna.Partners(signal.source, "SasukeShippudenBody"))
            {
                if ((body.corePosition - signal.source.corePosition).sqrMagnitude > blackBladeRange * blackBladeRange) continue;
                bool had = body.HasBuff(blackBladeBuff);
                // Clearing before adding resets the buff to a flat 6 seconds rather than stacking
                // timers.
                body.ClearTimedBuffs(blackBladeBuff);
                body.AddTimedBuff(blackBladeBuff, blackBladeDuration);
                // The thread is drawn only when the buff is newly gained, so repeated Amaterasu
                // hits don't redraw it.
                if (!had) Kizuna.Thread(signal.source, body);
            }
        }

        /// <summary>
        /// Dead victims are skipped. A current hit refreshes electrified for 3 seconds. A primary
        /// hit with proc coefficient above zero from a black-bladed attacker adds a 3-second burn.
        /// </summary>
        static void BlackBladeAndCurrent(DamageReport report)
        {
            var info = report.damageInfo;
            var attacker = report.attackerBody;
            if (!report.victim.alive) return;

            if (SasukeDamage.IsCurrent(info) && electrifiedBuff)
            {
                report.victimBody.ClearTimedBuffs(electrifiedBuff);
                report.victimBody.AddTimedBuff(electrifiedBuff, electrifiedDuration);
            }

            if (blackBladeBuff && attacker && attacker.HasBuff(blackBladeBuff)
                && (info.damageType.damageSource & DamageSource.Primary) != 0 && info.procCoefficient > 0f)
            {
                var dot = new InflictDotInfo
                {
                    attackerObject = attacker.gameObject,
                    victimObject = report.victim.gameObject,
                    dotIndex = DotController.DotIndex.Burn,
                    damageMultiplier = 1f,
                    duration = 3f
                };
                DotController.InflictDot(ref dot);
            }
        }

        /// <summary>
        /// Returns true only when the victim passes the Mangekyou burning check and Sasuke has at
        /// least one Mangekyou partner.
        /// </summary>
        public static bool BlackFlames(CharacterBody sasuke, CharacterBody victim)
        {
            return Kizuna.Check("SasukeMangekyou.Burning", victim)
                && Kizuna.Partners(sasuke, "SasukeMangekyouBody").Count > 0;
        }

        static void OnSixPathsShuriken(Kizuna.Signal signal)
        {
            if (!signal.source || !signal.other) return;
            foreach (var body in Kizuna.Partners(signal.source, "SasukeShippudenBody"))
            {
                // Heat is gained only if the shuriken's target is burning from Sasuke's own burn
                // or from black flames. The amount is the signal's value.
                if (!SasukeShippudenSurvivor.Burning(signal.other) && !BlackFlames(body, signal.other)) continue;
                Heat.Add(body, signal.value);
                Kizuna.Thread(signal.source, body);
            }
        }

        public static void KirinCalled(CharacterBody sasuke, Vector3 center, int bolts)
        {
            Kizuna.Raise("SasukeShippuden.Kirin", new Kizuna.Signal { source = sasuke, point = center, value = bolts });
        }

        /// <summary>
        /// Runs only on the server, and only for hits between different teams.
        /// </summary>
        public static void OnHit(DamageReport report)
        {
            if (!NetworkServer.active || report?.damageInfo == null || !report.victimBody || report.attackerTeamIndex == report.victimTeamIndex)
                return;
            var info = report.damageInfo;
            var attacker = report.attackerBody;
            // A finisher hit is recognised by a primary hit whose force magnitude is within 1 of
            // the finisher force constant.
            if (report.victim.alive && (info.damageType.damageSource & DamageSource.Primary) != 0
                && Mathf.Abs(info.force.magnitude - SasukeStaticValues.kusanagiFinisherForce) < 1f)
                Kizuna.Raise("SasukeShippuden.FinisherHit",
                    new Kizuna.Signal { source = attacker, other = report.victimBody, point = report.victimBody.corePosition });

            if (SasukeDamage.IsCurrent(info))
                LightningRod(attacker, report.victim, info.crit);

            BlackBladeAndCurrent(report);
        }

        const float rodRange = 15f;
        const float rodReach = 20f;
        const float rodDamageCoefficient = 1.5f;
        const float rodInterval = 0.4f;

        /// <summary>
        /// Fires a lightning orb from the closest Minato kunai within 15 units of the victim, with
        /// 15 squared being 225. Kunai struck less than 0.4 seconds ago are skipped. A rod left at
        /// Vector3.zero means no kunai qualified.
        /// </summary>
        static void LightningRod(CharacterBody sasuke, HealthComponent victim, bool crit)
        {
            if (!victim || !victim.body || !OrbManager.instance) return;

            var target = victim.body.corePosition;
            var rod = Vector3.zero;
            CharacterBody minato = null;
            float best = rodRange * rodRange;
            foreach (var body in Kizuna.Partners(sasuke, "MinatoBody"))
            foreach (var kunai in Kizuna.Places("Minato.Kunai", body))
            {
                float distance = (kunai - target).sqrMagnitude;
                // Each accepted kunai lowers best, so only strictly closer kunai can replace it.
                if (distance >= best) continue;
                if (lastRodStrike.TryGetValue(kunai, out float last) && Time.fixedTime - last < rodInterval) continue;
                best = distance;
                rod = kunai;
                minato = body;
            }
            if (rod == Vector3.zero) return;

            var orb = new LightningOrb
            {
                origin = rod,
                damageValue = sasuke.damage * rodDamageCoefficient,
                isCrit = crit,
                bouncesRemaining = 0,
                teamIndex = sasuke.teamComponent ? sasuke.teamComponent.teamIndex : TeamIndex.None,
                attacker = sasuke.gameObject,
                procCoefficient = 0.5f,
                lightningType = LightningOrb.LightningType.Ukulele,
                damageColorIndex = DamageColorIndex.Item,
                range = rodReach,
                bouncedObjects = new List<HealthComponent> { victim }
            };
            var first = orb.PickNextTarget(rod);
            // If no target is found, nothing fires and no cooldown is recorded.
            if (!first) return;
            lastRodStrike[rod] = Time.fixedTime;
            orb.target = first;
            OrbManager.instance.AddOrb(orb);

            if (minato) Kizuna.Thread(minato, sasuke);
            if (SasukeAssets.boltImpactEffect)
                EffectManager.SpawnEffect(SasukeAssets.boltImpactEffect,
                    new EffectData { origin = rod, start = target, scale = 1f }, true);
        }

        public static void FinisherThrown(CharacterBody sasuke)
        {
            if (NetworkServer.active && sasuke)
                Kizuna.Raise("SasukeShippuden.Finisher", sasuke, sasuke.corePosition);
        }

        /// <summary>
        /// Returns 20 heat and draws a thread for the first Zabuza mist inside the radius. If none
        /// is inside, it returns 0.
        /// </summary>
        public static float MistUnder(CharacterBody sasuke, Vector3 center, float radius)
        {
            const float mistHeat = 20f;
            foreach (var body in Kizuna.Partners(sasuke, "ZabuzaBody"))
            foreach (var mist in Kizuna.Places("Zabuza.Mists", body))
            {
                // Halving the vertical offset flattens the test. With radius 5, a mist 8 above the
                // center gives y = 4 and squared length 16, which is within 25.
                var d = mist - center; d.y *= 0.5f;
                if (d.sqrMagnitude > radius * radius) continue;
                Kizuna.Thread(body, sasuke);
                return mistHeat;
            }
            return 0f;
        }

        /// <summary>
        /// Scans live bodies with the same flattened test and returns true on the first one that
        /// passes the Mangekyou burning check. Without a Mangekyou partner, it returns false at
        /// once.
        /// </summary>
        public static bool AmaterasuUnder(CharacterBody sasuke, Vector3 center, float radius)
        {
            if (Kizuna.Partners(sasuke, "SasukeMangekyouBody").Count == 0) return false;
            float squared = radius * radius;
            foreach (var body in CharacterBody.readOnlyInstancesList)
            {
                if (!body || !body.healthComponent || !body.healthComponent.alive) continue;
                var delta = body.corePosition - center; delta.y *= 0.5f;
                if (delta.sqrMagnitude <= squared && Kizuna.Check("SasukeMangekyou.Burning", body)) return true;
            }
            return false;
        }
    }
}
