using System;
using System.Collections.Generic;
using System.Linq;
using EntityStates;
using KizunaMod;
using RoR2;
using SasukeShippudenMod.Survivors.SasukeShippuden.Boss;
using SasukeShippudenMod.Survivors.SasukeShippuden.Items;
using UnityEngine;
using Xunit;

namespace SasukeShippudenMod.Tests
{
    public class BossTests
    {
        // The rival as KizunaMod's roster brings him in (the example's spawn_rival, 20 m ahead), with no crit rolls.
        internal static CharacterBody Rival()
        {
            Host.Submit("spawn_rival Shippuden");
            CharacterBody boss = CharacterBody.readOnlyInstancesList.Single(SasukeBoss.IsBoss);
            boss.baseCrit = 0f;
            boss.RecalculateStats();
            return boss;
        }

        // The player on the ground the given metres from the rival, on the side he stood: on the
        // arena's floor within its rim, in the river past it.
        internal static void Place(CharacterBody player, CharacterBody boss, float metres)
        {
            Vector3 under = new Vector3(boss.footPosition.x, 0f, boss.footPosition.z);
            Vector3 away = player.footPosition - under;
            away.y = 0f;
            TeleportHelper.TeleportBody(player, Kizuna.Ground(under + away.normalized * metres, 100f, 1f));
        }

        // Steps until the rival's Body machine runs a T, at most the given seconds; false if it never did.
        internal static bool RunUntil<T>(CharacterBody boss, float seconds) where T : EntityState
        {
            for (int i = 0; i < seconds * 60f; i++)
            {
                World.Step();
                if (Game.State(boss, "Body") is T) return true;
            }
            return false;
        }

        // Through his first bar: the blow that empties it starts the awakening, which ends in phase 2.
        internal static void PhaseTwo(CharacterBody boss)
        {
            Host.Submit("ssboss_hurt 1");
            Game.Tick(5f);
        }

        // The player floating 250 m over him, 4 m off his line: on no level of his and with no floor
        // in 200 m below, out of every reach but Hosenka's.
        internal static void Hover(CharacterBody player, CharacterBody boss)
        {
            CharacterGravityParameters gravity = player.characterMotor.gravityParameters;
            gravity.channeledAntiGravityGranterCount++;
            player.characterMotor.gravityParameters = gravity;
            Place(player, boss, 4f);
            TeleportHelper.TeleportBody(player, player.footPosition + Vector3.up * 250f);
        }

        // Each state the rival's Body machine enters over the given seconds (each run before every step), with when.
        internal static List<(string state, float at)> Watch(CharacterBody boss, float seconds, Action each = null)
        {
            List<(string, float)> entered = new List<(string, float)>();
            EntityState last = Game.State(boss, "Body");
            for (int i = 0; i < seconds * 60f; i++)
            {
                each?.Invoke();
                World.Step();
                EntityState state = Game.State(boss, "Body");
                if (state != last) entered.Add((state.GetType().Name, Time.fixedTime));
                last = state;
            }
            return entered;
        }

        // The player's armour (12) on the rival's blow of the given coefficient (damage 16, ×1.2 when sealed).
        internal static float Dealt(float coefficient, bool seal = false) => coefficient * 16f * (seal ? 1.2f : 1f) * 100f / 112f;

        // spawn_rival brings him out of the storm clouds, invincible, onto a landing blast of 1.5×; then he fights.
        [Fact]
        public void SpawnRivalBringsHimInThroughHisEntrance()
        {
            CharacterBody player = Game.Fresh();
            CharacterBody boss = Rival();
            World.Step();
            Assert.IsType<BossEntrance>(Game.State(boss, "Body"));
            Assert.True(boss.HasBuff(RoR2Content.Buffs.HiddenInvincibility));
            Assert.Equal(KizunaBossCinematic.Kind.Arrival, KizunaBossCinematic.playing[boss].kind);
            Assert.Equal(2600f, boss.healthComponent.fullHealth);
            Place(player, boss, 5f);

            Game.Tick(2f);
            Assert.Equal(120f - Dealt(1.5f), player.healthComponent.health, 3);
            Game.Tick(2.4f);
            Assert.IsNotType<BossEntrance>(Game.State(boss, "Body"));
            Assert.False(boss.HasBuff(RoR2Content.Buffs.HiddenInvincibility));
        }

        // With the player out of reach, Hosenka (his one open pattern) comes 11.3–14.3 s after he
        // arrives: one fireball lands on the player's spot (2×), and a heated cloud rises.
        [Fact]
        public void RivalsFirstPatternDropsHosenkaOnThePlayer()
        {
            CharacterBody player = Game.Fresh();
            CharacterBody boss = Rival();
            Hover(player, boss);
            Assert.False(RunUntil<BossHosenka>(boss, 11.25f));
            Assert.True(RunUntil<BossHosenka>(boss, 3.1f));
            // The blast lands at 1.6 s, the burn it lights ticks from 1.8 s.
            Game.Tick(1.7f);
            Assert.Equal(120f - Dealt(2f), player.healthComponent.health, 3);
            Assert.Equal(1, SasukeBossClouds.Count(boss));
        }

        // Heated clouds are killable 120 HP bodies over him; his Kirin spends them, each adding
        // 0.5× to the strike (4× + 2 × 0.5× here).
        [Fact]
        public void HisKirinSpendsTheHeatedClouds()
        {
            CharacterBody player = Game.Fresh();
            Game.Sturdy(player);
            CharacterBody boss = Rival();
            Game.Tick(4.4f);
            Host.Submit("ssboss_clouds 2");
            List<CharacterBody> clouds = SasukeBossClouds.Of(boss).ToList();
            Assert.All(clouds, cloud => Assert.Equal(120f, cloud.healthComponent.fullHealth));
            Assert.All(clouds, cloud => Assert.Equal("Heated Cloud", cloud.GetDisplayName()));

            Host.Submit("ssboss_pattern Kirin");
            Assert.True(RunUntil<BossKirin>(boss, 0.1f));
            Game.Tick(8.2f);
            float before = player.healthComponent.health;
            Game.Tick(0.2f);
            Assert.Equal(before - Dealt(5f), player.healthComponent.health, 3);
            Assert.All(clouds, cloud => Assert.False(cloud && cloud.healthComponent.alive));
        }

        // His River, in the arena KizunaMod holds the fight in: with the player on the arena's floor he
        // strikes the ground under himself and no pulse reaches the player; with the player walked off
        // the floor's rim into the river below, he lands in the water and three pulses, 2× each, strike him.
        [Fact]
        public void RiverPulsesStrikeThePlayerInTheArenasRiver()
        {
            CharacterBody player = Game.Fresh();
            Game.Sturdy(player);
            CharacterBody boss = Rival();
            Game.Tick(4.4f);
            Host.Submit("ssboss_pattern River");
            Assert.True(RunUntil<BossRiver>(boss, 0.1f));
            Game.Tick(5.5f);
            Assert.Equal(player.maxHealth, player.healthComponent.health);

            // 20 m from the arena's centre, 10 m from its rim behind him.
            Host.Submit("move 0 0 -1");
            Game.Tick(2.5f);
            Host.Submit("move 0 0 0");
            Assert.False(KizunaArena.current.OnFloor(player.footPosition, 0f));
            Host.Submit("ssboss_pattern River");
            Assert.True(RunUntil<BossRiver>(boss, 0.1f));
            float before = player.healthComponent.health;
            Game.Tick(5.6f);
            Assert.Equal(before - 3f * Dealt(2f), player.healthComponent.health, 3);
        }

        // The seal's bar fills over 45 s (his guard bar); full, it gives Level One for 8 s, then
        // the curse burns him down: paceBoost 2.5 and hits ×1.5.
        [Fact]
        public void CurseBarFillsIntoLevelOneThenBurnsHimDown()
        {
            CharacterBody player = Game.Fresh();
            Game.Sturdy(player);
            CharacterBody boss = Rival();
            Hover(player, boss);
            KizunaRivalBoss rival = boss.GetComponent<KizunaRivalBoss>();
            Game.Tick(9f);
            Assert.Equal(0.2f, rival.guardFill, 2);

            Assert.True(RunUntil<BossCurseRise>(boss, 40f));
            Assert.True(SasukeBossMechanics.Cursed(boss));
            Assert.True(RunUntil<BossCurseBurn>(boss, 15f));
            World.Step();
            Assert.False(SasukeBossMechanics.Cursed(boss));
            Assert.True(SasukeBossMechanics.Down(boss));
            Assert.Equal(2.5f, rival.paceBoost);
            float before = boss.healthComponent.health;
            Game.Strike(player, boss, 100f);
            Assert.Equal(before - 150f * 100f / 120f, boss.healthComponent.health, 3);
        }

        // The blow that would empty his first bar leaves him at 1 HP and awakens the seal: its burst
        // throws the player, unhurt, off the arena's floor onto the river; then phase 2, sealed, on a
        // bar 1.1× as long.
        [Fact]
        public void EmptyingHisFirstBarAwakensTheSeal()
        {
            CharacterBody player = Game.Fresh();
            CharacterBody boss = Rival();
            Game.Tick(4.4f);
            Place(player, boss, 8f);
            int said = Chat.sentMessages.Count;
            Game.Strike(player, boss, 100000f);
            Assert.Equal(1f, boss.healthComponent.health, 3);
            Assert.True(RunUntil<BossAwaken>(boss, 0.1f));

            Game.Tick(1.75f);
            Assert.True(SasukeBoss.IsSealed(boss));
            Assert.Equal(120f, player.healthComponent.health);
            Assert.Contains(Chat.sentMessages.Skip(said), m => m is Chat.SimpleChatMessage c && c.baseToken == "QUANENIA_SASUKESHIPPUDEN_BOSS_SWEEP");
            Assert.True(RunUntil<BossSealMain>(boss, 3.3f));
            Assert.False(KizunaArena.current.OnFloor(player.footPosition, 0f));
            Assert.Equal(2, boss.GetComponent<KizunaRivalBoss>().phase);
            Assert.Equal(2860f, boss.healthComponent.health, 2);
        }

        // On his second bar, his first pattern under 60% is Kirin: the storm line, and a 4× strike
        // (sealed) on the player's ground at 8.3 s.
        [Fact]
        public void SecondBarKirinStrikesAtSixtyPercent()
        {
            CharacterBody player = Game.Fresh();
            Game.Sturdy(player);
            CharacterBody boss = Rival();
            Game.Tick(4.4f);
            PhaseTwo(boss);
            // Back on the arena's floor from the river, out of the rim's shelter.
            TeleportHelper.TeleportBody(player, KizunaArena.current.center + Vector3.back * 10f);
            Host.Submit("ssboss_hurt 0.5");
            int said = Chat.sentMessages.Count;
            Assert.True(RunUntil<BossKirin>(boss, 15f));
            Assert.Contains(Chat.sentMessages.Skip(said), m => m is Chat.SimpleChatMessage c && c.baseToken == "QUANENIA_SASUKESHIPPUDEN_BOSS_KIRIN");
            Game.Tick(8.2f);
            float before = player.healthComponent.health;
            Game.Tick(0.2f);
            Assert.Equal(before - Dealt(4f, true), player.healthComponent.health, 3);
        }

        // A blow on one of his wing boxes.
        private static void StrikeWing(CharacterBody player, CharacterBody boss, float damage)
        {
            HurtBox wing = boss.modelLocator.modelTransform.Find("SasukeBossWingHurtBox0").GetComponent<HurtBox>();
            Assert.True(wing.enabled);
            boss.healthComponent.TakeDamage(new DamageInfo
            {
                attacker = player.gameObject,
                inflictor = player.gameObject,
                damage = damage,
                position = wing.transform.position,
                procCoefficient = 1f,
                inflictedHurtbox = wing,
            });
        }

        // On his second bar his wings take blows ×1.5; at 6% of his health he crashes, down and
        // taking ×1.5, until he rises 5.5 s later.
        [Fact]
        public void WingBlowsCrashHimDown()
        {
            CharacterBody player = Game.Fresh();
            Game.Sturdy(player);
            CharacterBody boss = Rival();
            Game.Tick(4.4f);
            PhaseTwo(boss);
            // Sealed armour 15.
            float before = boss.healthComponent.health;
            StrikeWing(player, boss, 100f);
            Assert.Equal(before - 150f * 100f / 115f, boss.healthComponent.health, 3);
            Assert.False(SasukeBossMechanics.Down(boss));

            // 300 counted passes 6% of 2860.
            StrikeWing(player, boss, 100f);
            Assert.True(RunUntil<BossCrash>(boss, 0.1f));
            World.Step();
            Assert.True(SasukeBossMechanics.Down(boss));
            before = boss.healthComponent.health;
            Game.Strike(player, boss, 100f);
            Assert.Equal(before - 150f * 100f / 115f, boss.healthComponent.health, 3);
            Game.Tick(5.5f);
            Assert.False(SasukeBossMechanics.Down(boss));
        }

        // He pays 120 × the run's difficulty in gold and experience and drops from the Sasuke
        // table (both items): beaten, the player gets the gold, his team the experience and the
        // player one of the items; his clouds die with him and he leaves in a bolt at 3.9 s.
        [Fact]
        public void BeatenRivalLeavesHisRewardsAndGoes()
        {
            CharacterBody player = Game.Fresh();
            CharacterBody boss = Rival();
            World.Step();
            DeathRewards rewards = boss.GetComponent<DeathRewards>();
            Assert.Equal((uint)Mathf.Max(1f, 120f * Run.instance.compensatedDifficultyCoefficient), rewards.goldReward);
            Assert.Equal(rewards.goldReward, rewards.expReward);
            Assert.Same(SasukeItems.dropTable, rewards.bossDropTable);
            Assert.Equal(new[] { SasukeItems.sharingan, SasukeItems.wings }, SasukeItems.dropTable.pickupEntries.Select(e => e.pickupDef));

            Game.Tick(4.4f);
            PhaseTwo(boss);
            Host.Submit("ssboss_clouds 2");
            List<CharacterBody> clouds = SasukeBossClouds.Of(boss).ToList();
            ulong experience = TeamManager.instance.GetTeamExperience(TeamIndex.Player);
            Host.Submit("ssboss_hurt 1");
            Assert.Equal(rewards.goldReward, player.master.money);
            Assert.Equal(experience + rewards.expReward, TeamManager.instance.GetTeamExperience(TeamIndex.Player));
            Assert.Equal(1, player.inventory.GetItemCount(SasukeItems.sharingan) + player.inventory.GetItemCount(SasukeItems.wings));
            Assert.True(RunUntil<BossDeath>(boss, 0.1f));
            Assert.All(clouds, cloud => Assert.False(cloud && cloud.healthComponent.alive));
            Game.Tick(3.8f);
            Assert.True(boss);
            Game.Tick(0.15f);
            Assert.False(boss);
        }
    }

    // The brain's choices: which patterns his gates open, their cooldowns, the curse's rush, the
    // Kirin thresholds, and whom and how he chases.
    public class BossBrainRuleTests
    {
        private static readonly string[] patterns =
        {
            "BossGokakyu", "BossHosenka", "BossKaton", "BossNagashi", "BossChidoriCharge", "BossDaija",
            "BossDive", "BossSpears", "BossSkyFire", "BossGrab", "BossRiver", "BossGust", "BossKirin",
        };

        private static List<(string state, float at)> Patterns(CharacterBody boss, float seconds, Action each = null) =>
            BossTests.Watch(boss, seconds, each).Where(e => patterns.Contains(e.state)).ToList();

        // Out of reach, the others want range (Gokakyu 8 m, Katon 10 m), footing (Charge, Nagashi,
        // Daija) or wounds: Hosenka alone comes, each time its 12 s cooldown ends.
        [Fact]
        public void HosenkaAloneRepeatsOnItsTwelveSecondCooldown()
        {
            CharacterBody player = Game.Fresh();
            CharacterBody boss = BossTests.Rival();
            Game.Sturdy(player);
            BossTests.Hover(player, boss);
            List<(string state, float at)> seen = Patterns(boss, 30f);
            Assert.Equal(new[] { "BossHosenka", "BossHosenka" }, seen.Select(e => e.state));
            Assert.Equal(12f, seen[1].at - seen[0].at, 1);
        }

        // Level One drops the cooldowns and Katon's 10 m: Hosenka and Katon take turns (never the same
        // twice running), Hosenka back well inside its 12 s.
        [Fact]
        public void LevelOneLiftsCooldownsAndRange()
        {
            CharacterBody player = Game.Fresh();
            CharacterBody boss = BossTests.Rival();
            Game.Sturdy(player);
            BossTests.Hover(player, boss);
            Game.Tick(4.4f);
            Host.Submit("ssboss_curse 1");
            List<(string state, float at)> seen = Patterns(boss, 8.8f);
            Assert.Equal(new[] { "BossHosenka", "BossKaton" }, seen.Take(2).Select(e => e.state).OrderBy(n => n));
            Assert.Equal(seen[0].state, seen[2].state);
            Assert.True(seen[2].at - seen[0].at < 12f);
        }

        // Nagashi opens once he is down to 66% of his health: with the player at his side (too near for
        // the ranged ones), Hosenka alone at full health, Nagashi first at 60%.
        [Fact]
        public void NagashiWaitsForHisWounds()
        {
            CharacterBody player = Game.Fresh();
            // Untouchable, so no blow of his lands to hasten Level One.
            player.AddBuff(RoR2Content.Buffs.HiddenInvincibility);
            CharacterBody boss = BossTests.Rival();
            Game.Tick(4.4f);
            Action follow = () => BossTests.Place(player, boss, 5f);
            Assert.Equal(new[] { "BossHosenka" }, Patterns(boss, 16f, follow).Select(e => e.state));
            Host.Submit("ssboss_hurt 0.4");
            Assert.Equal("BossNagashi", Patterns(boss, 14f, follow)[0].state);
        }

        // On his second bar Kirin comes once at 60% and once at 15%: dropping straight under 15% gives
        // both back to back, then no more.
        [Fact]
        public void KirinComesOnceAtSixtyAndOnceAtFifteenPercent()
        {
            CharacterBody player = Game.Fresh();
            Game.Sturdy(player);
            CharacterBody boss = BossTests.Rival();
            Game.Tick(4.4f);
            BossTests.PhaseTwo(boss);
            Host.Submit("ssboss_hurt 0.9");
            List<string> seen = Patterns(boss, 70f).Select(e => e.state).ToList();
            Assert.Equal(new[] { "BossKirin", "BossKirin" }, seen.Take(2));
            Assert.True(seen.Count > 2);
            Assert.DoesNotContain("BossKirin", seen.Skip(2));
        }

        // He turns on whoever hurt him most in the last 10 s, over the nearest player, once his pick is
        // 4 s old.
        [Fact]
        public void HeTurnsOnWhoeverHurtHimMost()
        {
            CharacterBody player = Game.Fresh();
            Host.Submit("spawn_ally NarutoBody");
            CharacterBody ally = CharacterBody.readOnlyInstancesList.Single(body => body != player);
            CharacterBody boss = BossTests.Rival();
            BossTests.Hover(player, boss);
            Game.Tick(6f);
            SasukeBossBrain brain = boss.GetComponent<SasukeBossBrain>();
            Assert.Same(player, brain.Target);
            Game.Strike(ally, boss, 50f);
            World.Step();
            Assert.Same(player, brain.Target);
            Game.Tick(2.5f);
            Assert.Same(ally, brain.Target);
        }

        // A target beyond 30 m for 1.2 s draws a leap that lands beside it: 4× in 7 m. He walks
        // toward it meanwhile, 13 m/s, so it starts 60 m off.
        [Fact]
        public void HeLeapsAfterAFarTarget()
        {
            CharacterBody player = Game.Fresh();
            CharacterBody boss = BossTests.Rival();
            Game.Tick(4.4f);
            BossTests.Place(player, boss, 60f);
            Assert.False(BossTests.RunUntil<BossLeap>(boss, 1.15f));
            Assert.True(BossTests.RunUntil<BossLeap>(boss, 0.1f));
            Assert.True(BossTests.RunUntil<BossMain>(boss, 3f));
            Assert.Equal(120f - BossTests.Dealt(4f), player.healthComponent.health, 3);
        }

        // A heavy hit (4% of his health within 1.5 s) sends him 9 m aside, when a foe is within 14 m.
        [Fact]
        public void AHeavyHitSendsHimAside()
        {
            CharacterBody player = Game.Fresh();
            CharacterBody boss = BossTests.Rival();
            Game.Tick(4.4f);
            Host.Submit("ssboss_hurt 0.05");
            Assert.False(BossTests.RunUntil<BossSidestep>(boss, 0.1f));
            BossTests.Place(player, boss, 6f);
            Host.Submit("ssboss_hurt 0.05");
            Assert.True(BossTests.RunUntil<BossSidestep>(boss, 0.1f));
        }
    }
}
