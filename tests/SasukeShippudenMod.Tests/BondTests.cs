using System;
using System.Collections.Generic;
using System.Linq;
using BepInEx.Configuration;
using KizunaMod;
using RoR2;
using SasukeShippudenMod.Forms;
using SasukeShippudenMod.Survivors.SasukeShippuden;
using SasukeShippudenMod.Survivors.SasukeShippuden.Components;
using UnityEngine;
using Xunit;

namespace SasukeShippudenMod.Tests
{
    // Section F of the jobs: Sasuke's Kizuna registration and team-up hooks, his halves of the eight bonds, his Valley actor.
    public class BondTests : IDisposable
    {
        // Every hit dealt while a test runs.
        private readonly List<DamageReport> hits = new List<DamageReport>();
        // What a test adds to Kizuna's registries (partner characters, checks, places; signal listeners), taken out
        // when it ends.
        private readonly List<string> registered = new List<string>();
        private readonly List<(string signal, Action<Kizuna.Signal> handler)> listeners = new List<(string, Action<Kizuna.Signal>)>();

        public BondTests()
        {
            GlobalEventManager.onServerDamageDealt += hits.Add;
        }

        public void Dispose()
        {
            GlobalEventManager.onServerDamageDealt -= hits.Add;
            foreach (string key in registered)
            {
                Kizuna.characters.Remove(key);
                Kizuna.checks.Remove(key);
                Kizuna.places.Remove(key);
            }
            foreach ((string signal, Action<Kizuna.Signal> handler) in listeners)
            {
                Kizuna.handlers[signal].Remove(handler);
            }
        }

        // An ally of the kind ("Commando", "Minato", …) on the player's team, known to Kizuna as "<kind>Body".
        private CharacterBody Partner(string kind, Vector3 at)
        {
            CharacterMaster master = new MasterSummon
            {
                masterPrefab = LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterMasters/" + kind + "Master"),
                position = at,
                rotation = Quaternion.identity,
                teamIndexOverride = TeamIndex.Player
            }.Perform();
            Kizuna.RegisterCharacter(kind + "Body", body => false, null);
            registered.Add(kind + "Body");
            World.Step();
            return master.GetBody();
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

        // A plain enemy the metres ahead with 10000 health, so no hit kills it.
        private static CharacterBody Sturdy(float ahead)
        {
            CharacterBody enemy = Game.Enemy(ahead);
            enemy.baseMaxHealth = 10000f;
            enemy.RecalculateStats();
            enemy.healthComponent.health = enemy.maxHealth;
            return enemy;
        }

        // The hits on the victim of the coefficient times the player's damage.
        private List<DamageReport> Hits(CharacterBody victim, float coefficient)
        {
            float damage = Host.player.damage * coefficient;
            return hits.Where(r => r.victimBody == victim && Mathf.Abs(r.damageInfo.damage - damage) < 0.001f).ToList();
        }

        // A full gauge and the form key, past the 0.6 s entrance.
        private static void EnterForm(CharacterBody player)
        {
            FormGauge.Add(player, 100f);
            KeyboardShortcut.Press(KeyCode.X);
            Game.Tick(0.7f);
        }

        private static BuffDef Buff(string name)
        {
            return BuffCatalog.GetBuffDef(BuffCatalog.FindBuffIndex(name));
        }

        private static string BodyState(CharacterBody body)
        {
            return EntityStateMachine.FindByCustomName(body.gameObject, "Body").state.GetType().Name;
        }

        // Job 42: the plug-in's start makes him known to Kizuna under his body name: ready while his form shows,
        // with a 1.2 s charge effect, his halves of the eight bonds, and his Valley actor.
        [Fact]
        public void KizunaKnowsSasukeHisEightBondHalvesAndHisValleyActor()
        {
            CharacterBody player = Game.Fresh();
            var (shown, charge) = Kizuna.characters["SasukeShippudenBody"];
            Assert.Equal(1.2f, charge.GetComponent<DestroyOnTimer>().duration);
            Assert.Equal(new[] { "ChibakuKirin", "Goemon", "HawkCrossCut", "LightningCage", "MirrorFireball", "RasenganChidori", "WaterKirin", "WindAndFire" },
                Kizuna.parts.Keys.Where(k => k.body == "SasukeShippudenBody").Select(k => k.combo).OrderBy(n => n, StringComparer.Ordinal));
            Assert.True(KizunaValley.actors.ContainsKey("Shippuden"));
            Assert.False(shown(player));
            EnterForm(player);
            Assert.True(shown(player));
        }

        // An ally's Sage art hit fills his gauge by 8, or in form by one second of its drain (5).
        [Fact]
        public void SageArtHitsFillHisGaugeByEightOrByFiveInForm()
        {
            CharacterBody player = Game.Fresh();
            CharacterBody naruto = Partner("NarutoSage", player.footPosition + Vector3.left * 3f);
            FormGauge gauge = FormGauge.Of(player);
            Kizuna.Raise("NarutoSage.ArtHit", naruto, naruto.corePosition);
            Assert.Equal(8f, gauge.value);
            EnterForm(player);
            gauge.value = 50f;
            Kizuna.Raise("NarutoSage.ArtHit", naruto, naruto.corePosition);
            Assert.Equal(55f, gauge.value);
        }

        // A Six Paths shuriken hit gives him the signal's heat, only once its target burns.
        [Fact]
        public void SixPathsShurikenOnABurningTargetGivesHimItsHeat()
        {
            CharacterBody player = Game.Fresh();
            CharacterBody enemy = Sturdy(8f);
            CharacterBody naruto = Partner("NarutoSixPaths", player.footPosition + Vector3.left * 3f);
            Kizuna.Signal shuriken = new Kizuna.Signal { source = naruto, other = enemy, value = 3f };
            Kizuna.Raise("NarutoSixPaths.ShurikenHit", shuriken);
            Assert.Equal(0, Heat.Known(player));
            enemy.AddTimedBuff(RoR2Content.Buffs.OnFire, 4f);
            Kizuna.Raise("NarutoSixPaths.ShurikenHit", shuriken);
            Assert.Equal(3, Heat.Known(player));
        }

        // A Rinnegan Amaterasu hit within 30 m gives him the black blade for 6 s, and his primary hits then burn.
        [Fact]
        public void RinneganAmaterasuWithinThirtyMetresGivesTheBlackBladeWhosePrimaryHitsBurn()
        {
            CharacterBody player = Game.Fresh();
            CharacterBody enemy = Sturdy(3f);
            CharacterBody rinnegan = Partner("SasukeRinnegan", player.footPosition + Vector3.left * 35f);
            BuffDef blade = Buff("SasukeShippudenBlackBlade");
            Kizuna.Raise("SasukeRinnegan.AmaterasuHit", rinnegan, rinnegan.corePosition);
            Assert.False(player.HasBuff(blade));
            TeleportHelper.TeleportBody(rinnegan, player.footPosition + Vector3.left * 10f);
            Kizuna.Raise("SasukeRinnegan.AmaterasuHit", rinnegan, rinnegan.corePosition);
            Assert.True(player.HasBuff(blade));
            player.inputBank.Hold("primary", 0f);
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
            CharacterBody enemy = Sturdy(4f);
            // Beside the rush's line, so the rush passes it and its end burst does not mark it again.
            enemy.transform.position += Vector3.right * 1.5f;
            player.inputBank.Hold("utility", 0f);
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
            CharacterBody enemy = Sturdy(4f);
            CharacterBody other = Sturdy(4f);
            TeleportHelper.TeleportBody(other, enemy.footPosition + Vector3.right * 6f);
            CharacterBody minato = Partner("Minato", player.footPosition + Vector3.left * 3f);
            Vector3 kunai = enemy.footPosition + Vector3.right * 2f;
            Kizuna.RegisterPlaces("Minato.Kunai", body => body == minato ? new[] { kunai } : new Vector3[0]);
            registered.Add("Minato.Kunai");
            player.inputBank.Hold("utility", 0f);
            Game.Tick(0.5f);
            Assert.Single(Hits(other, 1.5f));
            Assert.Contains((minato, player), Kizuna.threads);
        }

        // His finisher thrust raises SasukeShippuden.Finisher and its 800-force hit FinisherHit; Kirin raises
        // SasukeShippuden.Kirin with its bolts, one per two heat.
        [Fact]
        public void FinisherThrustAndKirinRaiseTheirSignals()
        {
            CharacterBody player = Game.Fresh();
            CharacterBody enemy = Sturdy(11f);
            List<Kizuna.Signal> finisher = Heard("SasukeShippuden.Finisher");
            List<Kizuna.Signal> finisherHit = Heard("SasukeShippuden.FinisherHit");
            List<Kizuna.Signal> kirin = Heard("SasukeShippuden.Kirin");
            // Four swings, then the fifth press thrusts.
            for (int i = 0; i < 5; i++)
            {
                player.inputBank.Hold("primary", 0f);
                Game.Tick(0.8f);
            }
            Assert.Same(player, Assert.Single(finisher).source);
            Assert.Same(enemy, Assert.Single(finisherHit).other);
            Heat.Add(player, 4f);
            player.inputBank.Hold("special", 0f);
            Game.Tick(0.5f);
            Assert.Equal(2f, Assert.Single(kirin).value);
        }

        // A meditating Sage Naruto within 40 m slows his Cursed Seal's drain to a fifth: 1 a second instead of 5.
        [Fact]
        public void MeditatingSageNearbySlowsTheSealDrainToAFifth()
        {
            CharacterBody player = Game.Fresh();
            Partner("NarutoSage", player.footPosition + Vector3.left * 10f);
            EnterForm(player);
            FormGauge gauge = FormGauge.Of(player);
            float before = gauge.value;
            Game.Tick(1f);
            Assert.Equal(before - 5f, gauge.value, 3);
            Kizuna.RegisterCheck("NarutoSage.Meditating", body => true);
            registered.Add("NarutoSage.Meditating");
            Game.Tick(1f);
            Assert.Equal(before - 6f, gauge.value, 3);
        }

        // A fresh run; Sasuke begins his half of the bond, as the framework does, on a sturdy enemy 8 m ahead
        // with an ally as partner. The bond's final blast is 10 × his damage in 6 m.
        private (CharacterBody player, CharacterBody partner, CharacterBody enemy) Begin(string bond, KizunaCombo combo)
        {
            CharacterBody player = Game.Fresh();
            CharacterBody enemy = Sturdy(8f);
            CharacterBody partner = Partner("Commando", player.footPosition + Vector3.left * 2f);
            combo.damage = 10f;
            combo.radius = 6f;
            Assert.NotNull(Kizuna.Begin(bond, player, partner, enemy.footPosition, combo));
            return (player, partner, enemy);
        }

        // Job 43: Rasengan–Chidori: he charges at the partner's Rasengan, clashes, thrusts, and the stunning
        // burst at the target carries the Kizuna current, which chains on to an enemy outside it.
        [Fact]
        public void RasenganChidoriEndsInAStunningBurstWhoseCurrentChains()
        {
            var (player, _, enemy) = Begin("RasenganChidori", new KizunaCombo
            {
                duration = 2f, ["standSide"] = 1f, ["standDistance"] = 8f, ["clashDistance"] = 2f,
                ["form"] = 0.1f, ["charge"] = 0.5f, ["clash"] = 1f, ["thrust"] = 1.3f, ["burst"] = 1.6f
            });
            CharacterBody beyond = Sturdy(18f);
            Game.Tick(2.2f);
            Assert.Single(Hits(enemy, 10f));
            Assert.Single(Hits(beyond, 0.4f));
            Assert.Equal("SasukeShippudenMain", BodyState(player));
        }

        // Job 44: Hawk Cross-Cut: he blinks through the chain of cuts (only every other index cuts: five give
        // three), crosses the slashes and ends in the stunning burst.
        [Fact]
        public void HawkCrossCutCutsEveryOtherIndexThenBursts()
        {
            var (player, _, enemy) = Begin("HawkCrossCut", new KizunaCombo
            {
                duration = 2f, ["backOffset"] = 2f, ["startBefore"] = 4f, ["flashA"] = 0.1f, ["cutCount"] = 5f,
                ["cuts"] = 0.3f, ["cutInterval"] = 0.1f, ["cutRadius"] = 4f, ["cutReach"] = 3f, ["cutDamage"] = 2f,
                ["sheathe"] = 1.2f, ["endSide"] = 2f, ["endBefore"] = 3f, ["cross"] = 1.3f, ["burst"] = 1.5f
            });
            Game.Tick(2.2f);
            Assert.Equal(3, Hits(enemy, 2f).Count);
            Assert.Single(Hits(enemy, 10f));
            Assert.Equal("SasukeShippudenMain", BodyState(player));
        }

        // Job 45: Goemon: seals, a fire breath and the wave, four boiling ticks, then the burning blast
        // launches the enemy upward.
        [Fact]
        public void GoemonBoilsInTicksAndItsBlastLaunches()
        {
            var (player, _, enemy) = Begin("Goemon", new KizunaCombo
            {
                duration = 2.5f, ["standSide"] = 1f, ["standDistance"] = 6f, ["seals"] = 0.1f, ["breath"] = 0.5f,
                ["wave"] = 0.7f, ["waveWidth"] = 6f, ["flood"] = 1f, ["ticks"] = 4f, ["tickDamage"] = 0.5f, ["burst"] = 2f
            });
            Game.Tick(2.7f);
            Assert.Equal(4, Hits(enemy, 0.5f).Count);
            Assert.True(Assert.Single(Hits(enemy, 10f)).damageInfo.force.y >= 2500f);
            Assert.Equal("SasukeShippudenMain", BodyState(player));
        }

        // Job 46: Lightning Cage: he gathers a Chidori and leaps into the kunai ring, the fence discharges, and
        // with heat held the Kirin strike comes down half as hard again.
        [Fact]
        public void LightningCageStrikesHalfAgainWithHeat()
        {
            var (player, _, enemy) = Begin("LightningCage", new KizunaCombo
            {
                duration = 2.5f, ["kunaiCount"] = 6f, ["ringRadius"] = 5f, ["sasukeSide"] = 2f, ["standDistance"] = 8f,
                ["gather"] = 0.2f, ["dash"] = 0.5f, ["fence"] = 1f, ["fenceInterval"] = 0.25f, ["fenceDamage"] = 1f,
                ["kirin"] = 1.2f, ["strike"] = 1.8f
            });
            Heat.Add(player, 3f);
            Game.Tick(2.7f);
            Assert.Equal(3, Hits(enemy, 1f).Count);
            Assert.Single(Hits(enemy, 15f));
            Assert.Equal("SasukeShippudenMain", BodyState(player));
        }

        // Job 47: Wind and Fire: his Great Fireball flies into the partner's vortex, the column burns in ticks,
        // and a burning launch blast ends it.
        [Fact]
        public void WindAndFireFiresTheGreatFireballIntoTheVortex()
        {
            var (player, _, enemy) = Begin("WindAndFire", new KizunaCombo
            {
                duration = 2.5f, ["standSide"] = 1f, ["standDistance"] = 6f, ["katon"] = 0.1f, ["breath"] = 0.6f,
                ["ignite"] = 1f, ["fireTicks"] = 2f, ["fireDamage"] = 0.5f, ["vortexHeight"] = 1f, ["vortexRadius"] = 4f,
                ["whirlHeight"] = 6f, ["burst"] = 2f
            });
            Game.Tick(2.7f);
            // The Great Fireball's overlap deals 0.375 of its damage.
            Assert.Single(Hits(enemy, 0.5f * 0.375f));
            Assert.Single(Hits(enemy, 10f));
            Assert.Equal("SasukeShippudenMain", BodyState(player));
        }

        // Job 48: Chibaku Kirin: bolts fall on the core above the target, one blast each, then the dragon
        // strikes and the ground blast stuns.
        [Fact]
        public void ChibakuKirinDropsEachBoltOnTheCoreThenBlasts()
        {
            var (player, _, enemy) = Begin("ChibakuKirin", new KizunaCombo
            {
                duration = 2.5f, ["standSide"] = 1f, ["standDistance"] = 6f, ["coreHeight"] = 4f, ["kirin"] = 0.2f,
                ["bolts"] = 0.5f, ["boltCount"] = 3f, ["boltInterval"] = 0.2f, ["boltDamage"] = 1f,
                ["strike"] = 1.4f, ["burst"] = 1.8f
            });
            Game.Tick(2.7f);
            Assert.Equal(3, Hits(enemy, 1f).Count);
            Assert.Single(Hits(enemy, 10f));
            Assert.Equal("SasukeShippudenMain", BodyState(player));
        }

        // Job 49: Mirror Fireball: the Katon fireball bounces between three ice mirrors, hurting at each bounce
        // but not on its last arrival, the mirrors burn, and the Chidori dash ends in the final blast.
        [Fact]
        public void MirrorFireballHurtsOnceAMirrorThenHits()
        {
            var (player, _, enemy) = Begin("MirrorFireball", new KizunaCombo
            {
                duration = 2.6f, ["sasukeSide"] = 2f, ["standDistance"] = 8f, ["mirrors"] = 3f, ["mirrorRadius"] = 3f,
                ["katon"] = 0.1f, ["breath"] = 0.5f, ["bounceGap"] = 0.2f, ["bounceRadius"] = 4f, ["bounceDamage"] = 1f,
                ["close"] = 1.4f, ["fireTicks"] = 2f, ["fireDamage"] = 0.5f, ["chidori"] = 1.6f, ["dash"] = 1.8f, ["hit"] = 2.2f
            });
            Game.Tick(2.8f);
            Assert.Equal(3, Hits(enemy, 1f).Count);
            Assert.Single(Hits(enemy, 10f));
            Assert.Equal("SasukeShippudenMain", BodyState(player));
        }

        // Job 50: Water Kirin: bolts stitch down from the dragon, the impact and the flood strike, the partner's
        // blade carries his current from the leap until the final blast.
        [Fact]
        public void WaterKirinChargesThePartnersBladeUntilTheBurst()
        {
            var (player, partner, enemy) = Begin("WaterKirin", new KizunaCombo
            {
                duration = 2.2f, ["sasukeSide"] = 2f, ["standDistance"] = 8f, ["kirin"] = 0.1f, ["charge"] = 0.4f,
                ["boltTicks"] = 2f, ["boltDamage"] = 1f, ["dive"] = 0.8f, ["impact"] = 1f, ["impactRadius"] = 5f,
                ["impactDamage"] = 3f, ["flood"] = 1.2f, ["floodTicks"] = 2f, ["floodRadius"] = 8f, ["floodDamage"] = 0.5f,
                ["leap"] = 1.5f, ["burst"] = 1.8f
            });
            Transform blade = partner.modelLocator.modelTransform.GetComponent<ChildLocator>().FindChild("Blade");
            Game.Tick(1.6f);
            Assert.Equal(1, blade.childCount);
            Game.Tick(1f);
            Assert.Equal(0, blade.childCount);
            Assert.Single(Hits(enemy, 10f));
            Assert.Equal("SasukeShippudenMain", BodyState(player));
        }

        // Job 51: the Valley scene makes his model with the Chidori in his hand, and his burst flashes a Chidori
        // burst, throws six bolts and plays the blast after the crackle and the cast.
        [Fact]
        public void ValleySceneHoldsTheChidoriAndBurstsInLightning()
        {
            Game.Fresh();
            int sounds = Util.playedSounds.Count;
            int effects = EffectManager.spawnedEffects.Count;
            int bolts = UnityEngine.Object.FindObjectsOfType<LightningBolt>().Length;
            KizunaValleyActor actor = KizunaValley.Play("Shippuden");
            Transform hand = actor.Model.GetComponent<ChildLocator>().FindChild("ChidoriPoint");
            Assert.Equal(SasukeAssets.chidoriPrefab.name + "(Clone)", hand.GetChild(0).name);
            // Each sound is one of its takes, picked at random.
            Assert.Collection(Util.playedSounds.Skip(sounds),
                sound => Assert.Contains(sound, SasukeSfx.BladeCrackle),
                sound => Assert.Contains(sound, SasukeSfx.KirinCast),
                sound => Assert.Contains(sound, SasukeSfx.ChidoriBlast));
            Assert.Contains(EffectManager.spawnedEffects.Skip(effects), e => e.prefab == SasukeAssets.chidoriBurstEffect && e.effectData.scale == 1.5f);
            // Two from the first arc of the hold, six from the burst.
            Assert.Equal(bolts + 8, UnityEngine.Object.FindObjectsOfType<LightningBolt>().Length);
            UnityEngine.Object.Destroy(actor.Model);
        }
    }
}
