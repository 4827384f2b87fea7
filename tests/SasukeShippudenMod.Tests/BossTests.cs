using System;
using System.IO;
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

        internal static EntityStateMachine Body(CharacterBody body) => EntityStateMachine.FindByCustomName(body.gameObject, "Body");

        // A player who outlasts a long fight: only the health lost is read.
        internal static void Sturdy(CharacterBody player)
        {
            player.baseMaxHealth = 100000f;
            player.RecalculateStats();
            player.healthComponent.health = player.maxHealth;
        }

        // The player on the ground the given metres from the rival, on the side he stood.
        internal static void Place(CharacterBody player, CharacterBody boss, float metres)
        {
            Vector3 under = new Vector3(boss.footPosition.x, 0f, boss.footPosition.z);
            Vector3 away = player.footPosition - under;
            away.y = 0f;
            TeleportHelper.TeleportBody(player, under + away.normalized * metres);
        }

        // Steps until the rival's Body machine runs a T, at most the given seconds; false if it never did.
        internal static bool RunUntil<T>(CharacterBody boss, float seconds) where T : EntityState
        {
            for (int i = 0; i < seconds * 60f; i++)
            {
                World.Step();
                if (Body(boss).state is T) return true;
            }
            return false;
        }

        // Through his first bar: the blow that empties it starts the awakening, which ends in phase 2.
        internal static void PhaseTwo(CharacterBody boss)
        {
            Host.Submit("ssboss_hurt 1");
            Game.Tick(5f);
        }

        // What a console line printed.
        internal static string Said(string line)
        {
            TextWriter before = System.Console.Out;
            StringWriter text = new StringWriter();
            System.Console.SetOut(text);
            try
            {
                Host.Submit(line);
            }
            finally
            {
                System.Console.SetOut(before);
            }
            return text.ToString();
        }

        // The player's armour (12) on the rival's blow of the given coefficient (damage 16, ×1.2 when sealed).
        internal static float Dealt(float coefficient, bool seal = false) => coefficient * 16f * (seal ? 1.2f : 1f) * 100f / 112f;

        // Job 27: spawn_rival brings him out of the storm clouds, invincible, onto a landing blast of 1.5×; then he fights.
        [Fact]
        public void SpawnRivalBringsHimInThroughHisEntrance()
        {
            CharacterBody player = Game.Fresh();
            CharacterBody boss = Rival();
            World.Step();
            Assert.IsType<BossEntrance>(Body(boss).state);
            Assert.True(boss.HasBuff(RoR2Content.Buffs.HiddenInvincibility));
            Assert.Equal(KizunaBossCinematic.Kind.Arrival, KizunaBossCinematic.playing[boss].kind);
            Assert.Equal(2600f, boss.healthComponent.fullHealth);
            Place(player, boss, 5f);

            Game.Tick(2f);
            Assert.Equal(120f - Dealt(1.5f), player.healthComponent.health, 3);
            Game.Tick(2.4f);
            Assert.IsNotType<BossEntrance>(Body(boss).state);
            Assert.False(boss.HasBuff(RoR2Content.Buffs.HiddenInvincibility));
        }

        // Job 28: he turns on the player and, within reach, opens the sword combo: 1.5× at 0.65 s.
        [Fact]
        public void RivalStrikesANearPlayerWithHisSwordCombo()
        {
            CharacterBody player = Game.Fresh();
            CharacterBody boss = Rival();
            Game.Tick(4.4f);
            Place(player, boss, 6f);
            Assert.True(RunUntil<BossCombo>(boss, 0.1f));
            Assert.Same(player, boss.GetComponent<SasukeBossBrain>().Target);
            Game.Tick(0.65f);
            Assert.Equal(120f - Dealt(1.5f), player.healthComponent.health, 3);
        }
    }
}
