using EntityStates;
using RoR2;
using SasukeShippudenMod.Survivors.SasukeShippuden.Items;
using UnityEngine;
using Xunit;

namespace SasukeShippudenMod.Tests
{
    public class ItemTests
    {
        // The Sharingan reads the next enemy hit (it misses and marks the attacker, whom the reader's
        // own hits then crit), then rests 6 s.
        [Fact]
        public void SharinganRejectsTheNextEnemyHitOnItsCooldown()
        {
            CharacterBody player = Game.Fresh();
            Host.Submit("give SasukeShippudenSharingan");
            CharacterBody enemy = Game.Enemy(5f);
            Assert.True(player.HasBuff(SharinganItem.readyBuff));

            Game.Strike(enemy, player, 30f);
            Assert.Equal(120f, player.healthComponent.health);
            Assert.False(player.HasBuff(SharinganItem.readyBuff));
            Assert.True(enemy.HasBuff(SharinganItem.markBuff));
            float before = enemy.healthComponent.health;
            Game.Strike(player, enemy, 10f);
            Assert.Equal(before - 10f * 2f * 100f / (100f + enemy.armor), enemy.healthComponent.health, 3);

            // The dodge's burst has settled to its full size (a tenth under the base for his radius)
            // and is not yet fading.
            Game.Tick(0.35f);
            Transform burst = System.Array.Find(Object.FindObjectsOfType<Transform>(),
                part => part.name == "Symbol" && part.parent.name.StartsWith("SasukeShippudenSharinganDodge"));
            Assert.Equal((0.3f + player.radius * 0.25f) * 0.9f, burst.localScale.x, 3);

            // Past the 0.2 s grace the next blow lands (12 armor): 30 × 100 / 112.
            Game.Tick(0.15f);
            Game.Strike(enemy, player, 30f);
            Assert.Equal(120f - 30f * 100f / 112f, player.healthComponent.health, 3);
            Game.Tick(5.4f);
            Assert.False(player.HasBuff(SharinganItem.readyBuff));
            Game.Tick(0.2f);
            Assert.True(player.HasBuff(SharinganItem.readyBuff));
        }

        // The Wings add two jumps and a quarter more speed.
        [Fact]
        public void SealWingsAddTwoJumpsAndAQuarterMoreSpeed()
        {
            CharacterBody player = Game.Fresh();
            Host.Submit("give SasukeShippudenSealWings");
            Assert.Equal(4, player.maxJumpCount);
            Assert.Equal(7.5f * 1.25f, player.moveSpeed, 3);
        }

        // With three Wings, a dive (jump held, looking down) lands a blast of 20× his damage on the enemy, not on him,
        // and shields him from fall damage only while it lasts.
        [Fact]
        public void SealWingsDiveBlastsTheEnemyAndSparesHim()
        {
            CharacterBody player = Game.Fresh();
            Host.Submit("give SasukeShippudenSealWings 3");
            CharacterBody enemy = Game.Sturdy(Game.Enemy(6f));
            Host.Submit("press jump 1");
            Game.Tick(0.4f);
            Host.Submit("aim 0 -1 0.1");
            Game.Tick(2f);
            Assert.Equal(enemy.maxHealth - 12f * 20f * 100f / (100f + enemy.armor), enemy.healthComponent.health, 2);
            Assert.Equal(120f, player.healthComponent.health);
            // Once the dive's buff lapses after the landing, falls hurt him again.
            Assert.False(player.bodyFlags.HasFlag(CharacterBody.BodyFlags.IgnoreFallDamage));
        }
    }

    // The Sharingan's read: what two and three copies add.
    public class SharinganRuleTests
    {
        // Two copies: the blow goes back for 8× the reader's damage (a crit on the marked attacker), and the rest is 4.5 s.
        [Fact]
        public void LevelTwoCopiesTheBlowBackAndRestsFourAndAHalfSeconds()
        {
            CharacterBody player = Game.Fresh();
            Host.Submit("give SasukeShippudenSharingan 2");
            CharacterBody enemy = Game.Sturdy(Game.Enemy(5f));
            Game.Strike(enemy, player, 30f);
            Assert.Equal(enemy.maxHealth - 12f * 8f * 2f * 100f / (100f + enemy.armor), enemy.healthComponent.health, 2);
            Game.Tick(4.4f);
            Assert.False(player.HasBuff(SharinganItem.readyBuff));
            Game.Tick(0.2f);
            Assert.True(player.HasBuff(SharinganItem.readyBuff));
        }

        // Three copies: the attacker is stunned, and everyone's hits on it deal 20% more.
        [Fact]
        public void LevelThreeStunsTheAttackerAndExposesItToAll()
        {
            CharacterBody player = Game.Fresh();
            Host.Submit("give SasukeShippudenSharingan 3");
            CharacterBody enemy = Game.Sturdy(Game.Enemy(5f));
            CharacterBody ally = Game.Enemy(8f);
            Game.Strike(enemy, player, 30f);
            World.Step();
            Assert.IsType<StunState>(Game.State(enemy, "Body"));
            float before = enemy.healthComponent.health;
            // Another monster's blow on the marked attacker: no crit, but 1.2×.
            Game.Strike(ally, enemy, 10f);
            Assert.Equal(before - 12f * 100f / (100f + enemy.armor), enemy.healthComponent.health, 3);
        }
    }
}
