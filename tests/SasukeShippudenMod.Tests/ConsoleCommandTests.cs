using KizunaMod;
using RoR2;
using SasukeShippudenMod.Survivors.SasukeShippuden.Boss;
using UnityEngine;
using Xunit;

namespace SasukeShippudenMod.Tests
{
    public class ConsoleCommandTests
    {
        // ssboss_pattern makes his next pattern the one named, whatever its rules: Gust (second
        // bar, a foe within 10 m) on his first bar, with the player 20 m off.
        [Fact]
        public void SsbossPatternForcesHisNextPattern()
        {
            CharacterBody player = Game.Fresh();
            CharacterBody boss = BossTests.Rival();
            Game.Tick(4.4f);
            Host.Submit("ssboss_pattern gust");
            Assert.True(BossTests.RunUntil<BossGust>(boss, 0.1f));
        }

        // ssboss_hurt takes a share of his full health (0.1 by default) as one blow, past his armour.
        [Fact]
        public void SsbossHurtTakesATenthOfHisHealth()
        {
            Game.Fresh();
            CharacterBody boss = BossTests.Rival();
            Game.Tick(4.4f);
            Host.Submit("ssboss_hurt");
            Assert.Equal(2340f, boss.healthComponent.health, 2);
        }

        // ssboss_clouds raises heated clouds over him, 3 by default, 30–38 m up.
        [Fact]
        public void SsbossCloudsRaisesThreeCloudsOverHim()
        {
            Game.Fresh();
            CharacterBody boss = BossTests.Rival();
            Game.Tick(4.4f);
            Assert.Contains("heated clouds: 3", Game.Said("ssboss_clouds"));
            Assert.All(SasukeBossClouds.Of(boss), cloud => Assert.InRange(cloud.transform.position.y - boss.footPosition.y, 30f, 38f));
        }

        // ssboss_curse sets the seal's bar (shown as his guard bar); 1 starts Level One, during which
        // the bar can't be set.
        [Fact]
        public void SsbossCurseSetsTheSealsBar()
        {
            Game.Fresh();
            CharacterBody boss = BossTests.Rival();
            Game.Tick(4.4f);
            Assert.Contains("the seal: 0.50 full", Game.Said("ssboss_curse 0.5"));
            World.Step();
            Assert.Equal(0.5f, boss.GetComponent<KizunaRivalBoss>().guardFill, 2);
            Host.Submit("ssboss_curse 1");
            Assert.True(BossTests.RunUntil<BossCurseRise>(boss, 0.1f));
            Assert.True(SasukeBossMechanics.Cursed(boss));
            Game.Tick(1f);
            Assert.Contains("0.00 full, Level One True", Game.Said("ssboss_curse 0.5"));
        }

        // ssboss_wing strikes his wings for a share of his health (bypassing armour), and
        // 6% crashes him; down, his model plays the take ssboss_lie set.
        [Fact]
        public void SsbossWingCrashesHimIntoTheTakeSsbossLieSet()
        {
            CharacterBody player = Game.Sturdy(Game.Fresh());
            CharacterBody boss = BossTests.Rival();
            Game.Tick(4.4f);
            BossTests.PhaseTwo(boss);
            try
            {
                Host.Submit("ssboss_lie 0.25 Idle");
                float before = boss.healthComponent.health;
                Host.Submit("ssboss_wing 0.06");
                Assert.Equal(before - 2860f * 0.06f, boss.healthComponent.health, 2);
                Assert.True(BossTests.RunUntil<BossCrash>(boss, 0.1f));
                Game.Tick(1f);
                Animator animator = boss.modelLocator.modelTransform.GetComponent<Animator>();
                Assert.True(animator.GetCurrentAnimatorStateInfo(animator.GetLayerIndex("FullBody, Override")).IsName("Idle"));
            }
            finally
            {
                Host.Submit("ssboss_lie 0.5 Land");
            }
        }
    }

    // What the commands refuse: an unknown pattern, clouds past eight, wing blows on his first bar.
    public class ConsoleCommandRuleTests
    {
        // An unknown name lists the patterns and forces nothing: he waits for the player as before.
        [Fact]
        public void UnknownPatternListsTheNamesAndForcesNothing()
        {
            Game.Fresh();
            CharacterBody boss = BossTests.Rival();
            Game.Tick(4.4f);
            Assert.Contains("ssboss_pattern <None|Gokakyu|Hosenka|Nagashi|Charge|Daija|Dive|Spears|SkyFire|Grab|River|Kirin|Katon|Gust>", Game.Said("ssboss_pattern Rasengan"));
            World.Step();
            World.Step();
            Assert.IsType<BossMain>(Game.State(boss, "Body"));
        }

        // No more than eight clouds over him.
        [Fact]
        public void CloudsStopAtEight()
        {
            Game.Fresh();
            CharacterBody boss = BossTests.Rival();
            Host.Submit("ssboss_clouds 10");
            Assert.Equal(8, SasukeBossClouds.Count(boss));
        }

        // On his first bar his wings take no blow.
        [Fact]
        public void WingBlowWaitsForHisSecondBar()
        {
            Game.Fresh();
            CharacterBody boss = BossTests.Rival();
            Game.Tick(4.4f);
            Assert.Contains("not his second bar", Game.Said("ssboss_wing 0.06"));
            Assert.Equal(2600f, boss.healthComponent.health);
        }
    }
}
