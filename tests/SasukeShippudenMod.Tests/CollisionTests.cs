using RoR2;
using SasukeShippudenMod.Survivors.SasukeShippuden.Boss;
using Xunit;

namespace SasukeShippudenMod.Tests
{
    // Bodies and the stage's walls block movement.
    public class CollisionTests
    {
        // Jump held in the air against a wall, he climbs it with gravity off at 1.25 × his
        // sprint speed, and vaults off its top.
        [Fact]
        public void JumpHeldAgainstAWallClimbsItAndVaultsOver()
        {
            CharacterBody player = Game.Fresh();
            Host.Submit("wall 1");
            Host.Submit("move 0 0 1");
            Host.Submit("press jump 2");
            Game.Tick(1f);
            Assert.Equal(player.moveSpeed * player.sprintingSpeedMultiplier * 1.25f, player.characterMotor.velocity.y, 3);
            Assert.True(player.footPosition.y > 10f);
            // The wall is 20 m tall, its far face 2 m ahead.
            Game.Tick(1f);
            Assert.True(player.footPosition.y > 20f && player.transform.position.z > 2f);
        }

        // He turns on the player and, beside him, his combo's three blows and the Chidori blade
        // all land: his lunges stop at the player.
        [Fact]
        public void RivalsComboLandsItsThreeBlowsAndTheBlade()
        {
            CharacterBody player = Game.Fresh();
            Game.Sturdy(player);
            CharacterBody boss = BossTests.Rival();
            Game.Tick(4.4f);
            BossTests.Place(player, boss, 3f);
            Assert.True(BossTests.RunUntil<BossCombo>(boss, 1f));
            Assert.Same(player, boss.GetComponent<SasukeBossBrain>().Target);
            using (Hits hits = new Hits())
            {
                Assert.True(BossTests.RunUntil<BossMain>(boss, 6f));
                double blow = System.Math.Round(BossTests.Dealt(1.5f), 2);
                Assert.Equal(new[] { blow, blow, blow, System.Math.Round(BossTests.Dealt(3f), 2) }, hits.On(player));
            }
        }
    }
}
