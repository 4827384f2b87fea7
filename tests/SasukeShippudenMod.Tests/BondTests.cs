using System;
using System.Collections.Generic;
using System.Linq;
using EntityStates;
using KizunaMod;
using RoR2;
using SasukeShippudenMod.Forms;
using SasukeShippudenMod.Survivors.SasukeShippuden;
using SasukeShippudenMod.Survivors.SasukeShippuden.Bonds;
using SasukeShippudenMod.Survivors.SasukeShippuden.Components;
using SasukeShippudenMod.Survivors.SasukeShippuden.SkillStates;
using UnityEngine;
using Xunit;

namespace SasukeShippudenMod.Tests
{
    // Sasuke's team-up hooks with partners brought in by spawn_ally and signal, his halves
    // of the eight bonds as KizunaMod begins them (bond, with the stand-in's combo tables), his Valley actor.
    public class BondTests : IDisposable
    {
        // Every hit dealt while a test runs.
        private readonly Hits hits = new Hits();
        // Signal listeners a test adds, taken out when it ends.
        private readonly List<(string signal, Action<Kizuna.Signal> handler)> listeners = new List<(string, Action<Kizuna.Signal>)>();

        public void Dispose()
        {
            hits.Dispose();
            foreach ((string signal, Action<Kizuna.Signal> handler) in listeners)
            {
                Kizuna.handlers[signal].Remove(handler);
            }
        }

        // The ally of the name that spawn_ally brought in last.
        private static CharacterBody Ally(string bodyName)
        {
            return CharacterBody.readOnlyInstancesList.Last(body => BodyCatalog.GetBodyName(body.bodyIndex) == bodyName);
        }

        // The signals of the name raised while the test runs.
        private List<Kizuna.Signal> Heard(string signal)
        {
            List<Kizuna.Signal> heard = new List<Kizuna.Signal>();
            Action<Kizuna.Signal> handler = heard.Add;
            Kizuna.On(signal, handler);
            listeners.Add((signal, handler));
            return heard;
        }

        // Out of his form KizunaMod begins no bond; in it, with a partner about, it spawns his 1.2 s charge effect
        // and starts his half.
        [Fact]
        public void ABondBeginsOnlyInHisFormWithAPartnerAbout()
        {
            CharacterBody player = Game.Fresh();
            Game.Sturdy(Game.Enemy(8f));
            Host.Submit("spawn_ally NarutoBody");
            Host.Submit("bond Goemon");
            Assert.IsType<SasukeShippudenMain>(Game.State(player, "Body"));
            player = Game.EnterForm(Game.Fresh());
            Game.Sturdy(Game.Enemy(8f));
            Host.Submit("bond Goemon");
            Assert.IsType<SasukeShippudenMain>(Game.State(player, "Body"));
            Host.Submit("spawn_ally NarutoBody");
            int effects = EffectManager.spawnedEffects.Count;
            Host.Submit("bond Goemon");
            Assert.IsType<GoemonSasuke>(Game.State(player, "Body"));
            Assert.Contains(EffectManager.spawnedEffects.Skip(effects), e => e.prefab.GetComponent<DestroyOnTimer>()?.duration == 1.2f);
        }

        // An ally's Sage art hit (KizunaMod's signal) fills his gauge by 8, or in form by one second
        // of its drain (5).
        [Fact]
        public void SageArtHitsFillHisGaugeByEightOrByFiveInForm()
        {
            CharacterBody player = Game.Fresh();
            Host.Submit("spawn_ally NarutoSageBody");
            FormGauge gauge = FormGauge.Of(player);
            Host.Submit("signal NarutoSage.ArtHit");
            Assert.Equal(8f, gauge.value);
            Game.EnterForm(player);
            gauge.value = 50f;
            Host.Submit("signal NarutoSage.ArtHit");
            Assert.Equal(55f, gauge.value, 3);
        }

        // A Six Paths shuriken hit gives him the signal's heat, only once its target burns.
        [Fact]
        public void SixPathsShurikenOnABurningTargetGivesHimItsHeat()
        {
            CharacterBody player = Game.Fresh();
            CharacterBody enemy = Game.Sturdy(Game.Enemy(8f));
            Host.Submit("spawn_ally NarutoSixPathsBody");
            Host.Submit("signal NarutoSixPaths.ShurikenHit 3");
            Assert.Equal(0, Heat.Known(player));
            enemy.AddTimedBuff(RoR2Content.Buffs.OnFire, 4f);
            Host.Submit("signal NarutoSixPaths.ShurikenHit 3");
            Assert.Equal(3, Heat.Known(player));
        }

        // A Rinnegan Amaterasu hit within 30 m gives him the black blade for 6 s, and his primary hits then burn.
        [Fact]
        public void RinneganAmaterasuWithinThirtyMetresGivesTheBlackBladeWhosePrimaryHitsBurn()
        {
            CharacterBody player = Game.Fresh();
            CharacterBody enemy = Game.Sturdy(Game.Enemy(3f));
            BuffDef blade = BuffCatalog.GetBuffDef(BuffCatalog.FindBuffIndex("SasukeShippudenBlackBlade"));
            Host.Submit("spawn_ally SasukeRinneganBody 35");
            Host.Submit("signal SasukeRinnegan.AmaterasuHit");
            Assert.False(player.HasBuff(blade));
            Host.Submit("spawn_ally SasukeRinneganBody 10");
            Host.Submit("signal SasukeRinnegan.AmaterasuHit");
            Assert.True(player.HasBuff(blade));
            Host.Submit("press primary");
            Game.Tick(0.5f);
            Assert.True(enemy.HasBuff(RoR2Content.Buffs.OnFire));
            Game.Tick(5.6f);
            Assert.False(player.HasBuff(blade));
        }

        // His current hits mark the enemy Electrified for 3 s, which Kizuna's check reads.
        [Fact]
        public void CurrentHitsMarkTheEnemyElectrifiedForThreeSeconds()
        {
            CharacterBody player = Game.Fresh();
            CharacterBody enemy = Game.Sturdy(Game.Enemy(4f));
            // Beside the rush's line, so the rush passes it and its end burst does not mark it again.
            enemy.transform.position += Vector3.right * 1.5f;
            Host.Submit("press utility");
            Game.Tick(0.3f);
            Assert.True(Kizuna.Check("SasukeShippuden.Electrified", enemy));
            Game.Tick(3f);
            Assert.False(Kizuna.Check("SasukeShippuden.Electrified", enemy));
        }

        // A current hit within 15 m of a Minato kunai sends a 1.5× lightning strike from the kunai to another enemy.
        [Fact]
        public void CurrentHitNearAMinatoKunaiStrikesAnotherEnemyFromIt()
        {
            CharacterBody player = Game.Fresh();
            Game.Sturdy(Game.Enemy(4f));
            CharacterBody other = Game.Sturdy(Game.Enemy(10f));
            Host.Submit("spawn_ally MinatoBody");
            Host.Submit("signal Minato.Kunai");
            Host.Submit("press utility");
            Game.Tick(0.5f);
            Assert.Single(hits.Of(other, 1.5f));
            Assert.Contains((Ally("MinatoBody"), player), Kizuna.threads);
        }

        // His finisher thrust raises SasukeShippuden.Finisher and its 800-force hit FinisherHit; Kirin raises
        // SasukeShippuden.Kirin with its bolts, one per two heat.
        [Fact]
        public void FinisherThrustAndKirinRaiseTheirSignals()
        {
            CharacterBody player = Game.Fresh();
            CharacterBody enemy = Game.Sturdy(Game.Enemy(11f));
            List<Kizuna.Signal> finisher = Heard("SasukeShippuden.Finisher");
            List<Kizuna.Signal> finisherHit = Heard("SasukeShippuden.FinisherHit");
            List<Kizuna.Signal> kirin = Heard("SasukeShippuden.Kirin");
            // Four swings, then the fifth press thrusts.
            for (int i = 0; i < 5; i++)
            {
                Host.Submit("press primary");
                Game.Tick(0.8f);
            }
            Assert.Same(player, Assert.Single(finisher).source);
            Assert.Same(enemy, Assert.Single(finisherHit).other);
            Heat.Add(player, 4f);
            Host.Submit("press special");
            Game.Tick(0.5f);
            Assert.Equal(2f, Assert.Single(kirin).value);
        }

        // A meditating Sage Naruto within 40 m slows his Cursed Seal's drain to a fifth: 1 a second instead of 5.
        [Fact]
        public void MeditatingSageNearbySlowsTheSealDrainToAFifth()
        {
            CharacterBody player = Game.EnterForm(Game.Fresh());
            FormGauge gauge = FormGauge.Of(player);
            Host.Submit("spawn_ally NarutoSageBody 50");
            Host.Submit("signal NarutoSage.Meditating 1");
            float before = gauge.value;
            Game.Tick(1f);
            Assert.Equal(before - 5f, gauge.value, 2);
            Host.Submit("spawn_ally NarutoSageBody 10");
            Host.Submit("signal NarutoSage.Meditating 1");
            before = gauge.value;
            Game.Tick(1f);
            Assert.Equal(before - 1f, gauge.value, 2);
        }

        // In his form, with a sturdy enemy 8 m ahead and an ally 3 m to his left, KizunaMod begins the bond; the
        // combo's table (the stand-in's) is returned.
        private static KizunaCombo Bond(string combo, out CharacterBody player, out CharacterBody enemy)
        {
            player = Game.EnterForm(Game.Fresh());
            enemy = Game.Sturdy(Game.Enemy(8f));
            Host.Submit("spawn_ally NarutoBody");
            Host.Submit("bond " + combo);
            return KizunaCombos.tables[combo];
        }

        // Rasengan–Chidori: he charges at the partner's Rasengan, clashes, thrusts, and the stunning burst
        // at the target carries the Kizuna current, which chains on to five enemies outside it.
        [Fact]
        public void RasenganChidoriEndsInABurstWhoseKizunaCurrentChainsToFive()
        {
            KizunaCombo combo = Bond("RasenganChidori", out CharacterBody player, out CharacterBody enemy);
            CharacterBody[] beyond = new[] { 16f, 24f, 32f, 40f, 48f, 56f }.Select(ahead => Game.Sturdy(Game.Enemy(ahead))).ToArray();
            Game.Tick(2.2f);
            Assert.Single(hits.Of(enemy, combo.damage));
            Assert.Equal(5, beyond.Count(body => hits.Of(body, 0.4f).Length == 1));
            Assert.IsType<SasukeShippudenMain>(Game.State(player, "Body"));
        }

        // Hawk Cross-Cut: he blinks through the chain of cuts (only every other index cuts: five give
        // three), crosses the slashes and ends in the stunning burst.
        [Fact]
        public void HawkCrossCutCutsEveryOtherIndexThenBursts()
        {
            KizunaCombo combo = Bond("HawkCrossCut", out CharacterBody player, out CharacterBody enemy);
            Game.Tick(2.2f);
            Assert.Equal(3, hits.Of(enemy, combo["cutDamage"]).Length);
            Assert.Single(hits.Of(enemy, combo.damage));
            Assert.IsType<SasukeShippudenMain>(Game.State(player, "Body"));
        }

        // Goemon: seals, a fire breath and the wave, four boiling ticks, then the burning blast launches
        // the enemy upward.
        [Fact]
        public void GoemonBoilsInTicksAndItsBlastLaunches()
        {
            KizunaCombo combo = Bond("Goemon", out CharacterBody player, out CharacterBody enemy);
            Game.Tick(2.7f);
            Assert.Equal(4, hits.Of(enemy, combo["tickDamage"]).Length);
            Assert.True(Assert.Single(hits.Of(enemy, combo.damage)).damageInfo.force.y >= 2500f);
            Assert.IsType<SasukeShippudenMain>(Game.State(player, "Body"));
        }

        // Lightning Cage: he gathers a Chidori and leaps into the kunai ring, the fence discharges, and
        // with heat held the Kirin strike comes down half as hard again.
        [Fact]
        public void LightningCageStrikesHalfAgainWithHeat()
        {
            KizunaCombo combo = Bond("LightningCage", out CharacterBody player, out CharacterBody enemy);
            Heat.Add(player, 3f);
            Game.Tick(2.7f);
            Assert.Equal(3, hits.Of(enemy, combo["fenceDamage"]).Length);
            Assert.Single(hits.Of(enemy, combo.damage * 1.5f));
            Assert.IsType<SasukeShippudenMain>(Game.State(player, "Body"));
        }

        // Wind and Fire: his Great Fireball flies into the partner's vortex, the column burns in ticks,
        // and a burning launch blast ends it.
        [Fact]
        public void WindAndFireFiresTheGreatFireballIntoTheVortex()
        {
            KizunaCombo combo = Bond("WindAndFire", out CharacterBody player, out CharacterBody enemy);
            Game.Tick(2.7f);
            // The Great Fireball's overlap deals 0.375 of its damage.
            Assert.Single(hits.Of(enemy, combo["fireDamage"] * 0.375f));
            Assert.Single(hits.Of(enemy, combo.damage));
            Assert.IsType<SasukeShippudenMain>(Game.State(player, "Body"));
        }

        // Chibaku Kirin: bolts fall on the core above the target, one blast each, then the dragon strikes
        // and the ground blast stuns, long: KizunaMod keeps its victim stunned 3 s.
        [Fact]
        public void ChibakuKirinDropsEachBoltOnTheCoreThenStunsLong()
        {
            KizunaCombo combo = Bond("ChibakuKirin", out CharacterBody player, out CharacterBody enemy);
            Game.Tick(2.7f);
            Assert.Equal(3, hits.Of(enemy, combo["boltDamage"]).Length);
            Assert.Single(hits.Of(enemy, combo.damage));
            Assert.IsType<SasukeShippudenMain>(Game.State(player, "Body"));
            Game.Tick(combo["burst"] + KizunaMarks.longStunDuration - 2.8f);
            Assert.IsType<StunState>(Game.State(enemy, "Body"));
            Game.Tick(0.2f);
            Assert.IsNotType<StunState>(Game.State(enemy, "Body"));
        }

        // Mirror Fireball: the Katon fireball bounces between three ice mirrors, hurting at each bounce but
        // not on its last arrival, the mirrors burn, and the Chidori dash ends in the final blast.
        [Fact]
        public void MirrorFireballHurtsOnceAMirrorThenHits()
        {
            KizunaCombo combo = Bond("MirrorFireball", out CharacterBody player, out CharacterBody enemy);
            Game.Tick(2.8f);
            Assert.Equal(3, hits.Of(enemy, combo["bounceDamage"]).Length);
            Assert.Single(hits.Of(enemy, combo.damage));
            Assert.IsType<SasukeShippudenMain>(Game.State(player, "Body"));
        }

        // Water Kirin: bolts stitch down from the dragon, the impact and the flood strike, the partner's
        // blade carries his current from the leap until the final blast.
        [Fact]
        public void WaterKirinChargesThePartnersBladeUntilTheBurst()
        {
            KizunaCombo combo = Bond("WaterKirin", out CharacterBody player, out CharacterBody enemy);
            Transform blade = Ally("NarutoBody").modelLocator.modelTransform.GetComponent<ChildLocator>().FindChild("Blade");
            Game.Tick(1.6f);
            Assert.Equal(1, blade.childCount);
            Game.Tick(1f);
            Assert.Equal(0, blade.childCount);
            Assert.Single(hits.Of(enemy, combo.damage));
            Assert.IsType<SasukeShippudenMain>(Game.State(player, "Body"));
        }

        // The Valley scene plays his actor as the world runs: the crackle as his Chidori forms, the cast as
        // the two jutsu meet a second in, arcs while they hold, and at 3 s the burst flashes and the blast sounds.
        [Fact]
        public void ValleyScenePlaysHisActorAsTheWorldRuns()
        {
            Game.Fresh();
            int sounds = Util.playedSounds.Count;
            int effects = EffectManager.spawnedEffects.Count;
            Host.Submit("valley Shippuden");
            // Each sound is one of its takes, picked at random.
            Assert.Contains(Assert.Single(Util.playedSounds.Skip(sounds)), SasukeSfx.BladeCrackle);
            Game.Tick(1.5f);
            Assert.Contains(Assert.Single(Util.playedSounds.Skip(sounds + 1)), SasukeSfx.KirinCast);
            Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType<LightningBolt>());
            Assert.DoesNotContain(EffectManager.spawnedEffects.Skip(effects), e => e.prefab == SasukeAssets.chidoriBurstEffect);
            Game.Tick(1.6f);
            Assert.Contains(EffectManager.spawnedEffects.Skip(effects), e => e.prefab == SasukeAssets.chidoriBurstEffect && e.effectData.scale == 1.5f);
            Assert.Contains(Util.playedSounds.Skip(sounds + 2), sound => SasukeSfx.ChidoriBlast.Contains(sound));
        }
    }
}
