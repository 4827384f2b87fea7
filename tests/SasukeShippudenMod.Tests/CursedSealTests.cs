using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EntityStates;
using KizunaMod;
using RoR2;
using RoR2.UI;
using SasukeShippudenMod.Forms;
using SasukeShippudenMod.Survivors.SasukeShippuden.Components;
using SasukeShippudenMod.Survivors.SasukeShippuden.CursedSeal;
using SasukeShippudenMod.Survivors.SasukeShippuden.SkillStates;
using UnityEngine;
using Xunit;

namespace SasukeShippudenMod.Tests
{
    // The Cursed Seal form, its skills, HUD icon, mastery and key, and the diagnostics.
    public class CursedSealTests
    {
        // Skills fill the gauge 6 each, the primary's blows nothing and a kill 2; short of a quarter
        // X does nothing; at 25 or more it runs the entrance, the form's skills replace his own and the gauge
        // drains; X again reverts, the leftover becoming heat, and he is not worn out.
        [Fact]
        public void FormKeyAtAQuarterGaugeEntersTheCursedSealAndAgainReverts()
        {
            CharacterBody player = Game.Fresh();
            foreach (string skill in new[] { "secondary", "utility", "utility", "special" })
            {
                Host.Submit("press " + skill);
                Game.Tick(1f);
            }
            Assert.Equal(24, player.GetBuffCount(CursedSealContent.gaugeBuff));
            Host.Submit("key X");
            Game.Tick(0.3f);
            Assert.False(CursedSealContent.IsTransformed(player));
            Assert.IsType<SasukeShippudenMain>(Game.State(player, "Body"));

            // A Lemurian the five blows kill.
            CharacterBody enemy = Game.Enemy(3f);
            Game.Swing(5);
            Assert.False(enemy.healthComponent.alive);
            Assert.Equal(26, player.GetBuffCount(CursedSealContent.gaugeBuff));

            CharacterBody near = Game.Enemy(5f);
            Host.Submit("key X");
            Game.Tick(0.3f);
            Assert.IsType<CursedSealEnter>(Game.State(player, "Body"));
            Assert.True(CursedSealContent.IsTransformed(player));
            Assert.True(player.HasBuff(RoR2Content.Buffs.HiddenInvincibility));
            // The burst: 3 × 12 in 10 m.
            Assert.Equal(100f - 36f, near.healthComponent.health, 3);
            SkillLocator skills = player.skillLocator;
            Assert.Same(CursedSealContent.blows, skills.primary.skillDef);
            Assert.Same(CursedSealContent.chidori, skills.secondary.skillDef);
            Assert.Same(CursedSealContent.flap, skills.utility.skillDef);
            Assert.Same(CursedSealContent.phoenix, skills.special.skillDef);

            FormGauge gauge = FormGauge.Of(player);
            float before = gauge.value;
            Game.Tick(1f);
            Assert.Equal(before - 5f, gauge.value, 3);

            int heat = Heat.Known(player);
            Host.Submit("key X");
            Game.Tick(0.05f);
            Assert.IsType<CursedSealRevert>(Game.State(player, "Body"));
            Assert.False(CursedSealContent.IsTransformed(player));
            Assert.Equal(0, player.GetBuffCount(CursedSealContent.gaugeBuff));
            Assert.Equal("SasukeShippudenKusanagi", skills.primary.skillDef.skillName);
            Assert.Equal("SasukeShippudenKirin", skills.special.skillDef.skillName);
            // About 20.7 was left: half of it, 10 heat.
            Assert.Equal(heat + 10, Heat.Known(player));
            Assert.False(player.HasBuff(CursedSealContent.exhaustedBuff));
        }

        // Running the gauge dry ends the form in 4 s of exhaustion: slower, one jump fewer, no heat,
        // and nothing fills the gauge meanwhile.
        [Fact]
        public void AnEmptyGaugeRevertsIntoExhaustion()
        {
            CharacterBody player = Game.Fresh();
            FormGauge.Add(player, 25f);
            Host.Submit("key X");
            // 0.25 s to the burst, then 25 at 5 a second.
            Game.Tick(5.5f);
            Assert.False(CursedSealContent.IsTransformed(player));
            Assert.True(player.HasBuff(CursedSealContent.exhaustedBuff));
            Assert.Equal(7.5f / 1.43f, player.moveSpeed, 3);
            Assert.Equal(1, player.maxJumpCount);
            Assert.Equal(0, Heat.Known(player));
            Host.Submit("press secondary");
            Game.Kill(player, Game.Enemy(20f));
            Assert.Equal(0f, FormGauge.Of(player).value);

            Game.Tick(4f);
            Assert.False(player.HasBuff(CursedSealContent.exhaustedBuff));
            Assert.Equal(7.5f, player.moveSpeed, 3);
            Assert.Equal(2, player.maxJumpCount);
        }

        // Seal Blows strikes for 2.2× on the ground; after a Wing Beat, in the air, claw and fire take turns.
        [Fact]
        public void SealBlowsStrikesAndAfterAWingBeatAlternatesClawAndFire()
        {
            CharacterBody player = Game.EnterForm(Game.Fresh());
            CharacterBody enemy = Game.Sturdy(Game.Enemy(2f));
            using (Hits hits = new Hits())
            {
                Host.Submit("press primary");
                Game.Tick(0.3f);
                Assert.Equal(Game.Damage(2.2), hits.On(enemy));
            }
            Game.Tick(0.5f);

            Host.Submit("press utility");
            Game.Tick(0.3f);
            Host.Submit("press primary");
            Game.Tick(0.05f);
            Assert.IsType<SealAirClaw>(Game.State(player, "Weapon"));
            Game.Tick(0.7f);
            Host.Submit("press primary");
            Game.Tick(0.05f);
            Assert.IsType<SealAirFire>(Game.State(player, "Weapon"));
        }

        // Seal Chidori gathers, rushes at the enemy and bursts on it for 11×.
        [Fact]
        public void SealChidoriRushesAndBurstsOnTheEnemy()
        {
            CharacterBody player = Game.EnterForm(Game.Fresh());
            CharacterBody enemy = Game.Sturdy(Game.Enemy(10f));
            using (Hits hits = new Hits())
            {
                Host.Submit("press secondary");
                Game.Tick(1f);
                Assert.Equal(Game.Damage(11), hits.On(enemy));
            }
            // It stopped short of the enemy, where the burst went off.
            Assert.InRange(player.transform.position.z, 6f, 9f);
        }

        // Wing Beat dashes about 15 m, invincible, pushes without damage and opens Wing Fury for 4 s.
        [Fact]
        public void WingBeatDashesPushesAndOpensWingFury()
        {
            CharacterBody player = Game.EnterForm(Game.Fresh());
            CharacterBody enemy = Game.Sturdy(Game.Enemy(3f));
            // Beside his line: a body in it would block the dash.
            enemy.transform.position += Vector3.right * 1.5f;
            Vector3 start = player.transform.position;
            Host.Submit("press utility");
            Game.Tick(0.1f);
            Assert.IsType<SealFlap>(Game.State(player, "Body"));
            Assert.True(player.HasBuff(RoR2Content.Buffs.HiddenInvincibility));
            Game.Tick(0.2f);
            Assert.InRange((player.transform.position - start).magnitude, 14f, 16f);
            Assert.True(player.HasBuff(CursedSealContent.wingFuryBuff));
            Assert.Equal(enemy.maxHealth, enemy.healthComponent.health);
            Assert.NotEqual(Vector3.zero, enemy.characterMotor.velocity);
            Game.Tick(4f);
            Assert.False(player.HasBuff(CursedSealContent.wingFuryBuff));
        }

        // Phoenix Flower throws six fire shuriken that find the enemy: 2.5× each, and it burns.
        [Fact]
        public void PhoenixFlowerThrowsSixBurningShuriken()
        {
            Game.EnterForm(Game.Fresh());
            CharacterBody enemy = Game.Sturdy(Game.Enemy(10f));
            using (Hits hits = new Hits())
            {
                Host.Submit("press special");
                Game.Tick(0.6f);
                Assert.Equal(Game.Damage(2.5, 2.5, 2.5, 2.5, 2.5, 2.5), hits.reports
                    .Where(r => r.victimBody == enemy && r.damageInfo.damageType.damageSource == DamageSource.Special).Select(r => Math.Round(r.damageDealt, 2)));
            }
            Assert.True(enemy.HasBuff(RoR2Content.Buffs.OnFire));
        }

        // In the form he ignores fall damage; in the air holding Jump hovers, sprinting dashes at 2.2× his
        // move speed, and otherwise he falls at no more than 3 m/s.
        [Fact]
        public void FormFlightHoversDashesAndFallsSlowly()
        {
            CharacterBody player = Game.EnterForm(Game.Fresh());
            Assert.True((player.bodyFlags & CharacterBody.BodyFlags.IgnoreFallDamage) != 0);
            CharacterMotor motor = player.characterMotor;

            Host.Submit("press jump 1.5");
            Game.Tick(1f);
            Assert.False(motor.isGrounded);
            Assert.Equal(Vector3.zero, motor.velocity);

            Host.Submit("move 0 0 1");
            Host.Submit("press sprint 1.5");
            Game.Tick(1f);
            Assert.Equal(7.5f * 1.45f * 2.2f, motor.velocity.z, 3);

            Host.Submit("move 0 0 0");
            Game.Tick(0.5f);
            Assert.Equal(-3f, motor.velocity.y, 3);
        }

        // The HUD's Awake hook adds the form slot above the special: the gauge's percent, the key, greyed
        // until usable, then lit with a flash and a sound, and a glow while transformed.
        [Fact]
        public void HudShowsTheFormSlotAboveTheSpecial()
        {
            CharacterBody player = Game.Fresh();
            // The special's column, its picture 0.75 icon heights above the row of icons, 120 apart.
            Transform slot = HUD.readOnlyInstanceList.Single().GetComponentsInChildren<Transform>(true).Single(t => t.name == "FormSlot");
            Assert.Equal(new Vector3(360f, 175f, 0f), slot.localPosition);
            string hud = Game.Said("hud");
            Assert.Contains("SkillIconContainer/FormSlot/IconImage: image texCursedSealTransformIcon tinted", hud);
            Assert.Contains("FormSlot/CooldownText: \"0\"", hud);
            Assert.Contains("FormSlot/SkillKeyText: \"X\"", hud);

            FormGauge.Add(player, 30f);
            World.Step();
            hud = Game.Said("hud");
            Assert.Contains("FormSlot/CooldownText: \"30\"", hud);
            Assert.Contains("FormSlot/IconImage: image texCursedSealTransformIcon lit", hud);
            Assert.Contains("FormSlot/FlashPanel: image", hud);
            Assert.Contains("Play_UI_cooldownRefresh", hud);

            Host.Submit("key X");
            Game.Tick(0.7f);
            Assert.Contains("FormSlot/FormGlow: image blank tinted RGBA(0.500, 0.250, 0.850, 0.600)", Game.Said("hud"));
        }

        // 5% of the damage dealt is experience, counted for no more than the victim's health; the first
        // level (125) gives +4% damage, and the gauge fills 1.25% faster.
        [Fact]
        public void FormMasteryLevelsFromDamageAndRaisesDamageAndFill()
        {
            CharacterBody player = Game.Fresh();
            // 5% of 3000 would be a level; capped at the Lemurian's 100 health it is 5 experience.
            Game.Strike(player, Game.Enemy(20f), 3000f);
            Game.Tick(0.05f);
            Assert.Equal(0, FormMastery.Level(player));
            Game.Strike(player, Game.Sturdy(Game.Enemy(20f)), 3000f);
            Game.Tick(0.05f);
            Assert.Equal(1, FormMastery.Level(player));
            Assert.Equal(12f * 1.04f, player.damage, 3);

            float before = FormGauge.Of(player).value;
            Host.Submit("press secondary");
            Game.Tick(0.05f);
            Assert.Equal(before + 6f * 1.0125f, FormGauge.Of(player).value, 3);
        }

        // The "Cursed Seal / Form key" option is written to the plug-in's config file as X;
        // edited there to F, F wakes the seal and X no longer does.
        [Fact]
        public void FormKeyIsReadFromTheConfigFile()
        {
            CharacterBody player = Game.Fresh();
            string path = Host.plugin.Config.ConfigFilePath;
            string defaults = File.ReadAllText(path);
            Assert.Contains("Form key = X", defaults);
            FormGauge.Add(player, 50f);
            File.WriteAllText(path, defaults.Replace("Form key = X", "Form key = F"));
            try
            {
                Host.plugin.Config.Reload();
                Host.Submit("key X");
                Game.Tick(0.5f);
                Assert.False(CursedSealContent.IsTransformed(player));
                Host.Submit("key F");
                Game.Tick(0.5f);
                Assert.True(CursedSealContent.IsTransformed(player));
            }
            finally
            {
                File.WriteAllText(path, defaults);
                Host.plugin.Config.Reload();
            }
        }

        // The stage's damage report names heat bolts "Heat Special" and ends with the heat-cash counters.
        [Fact]
        public void DamageMeterReportsHeatBoltsAndHeatStatsAtTheNextStage()
        {
            Game.Fresh();
            Game.Sturdy(Game.Enemy(10f));
            // The fireball's hits make 2 heat; Kirin spends it on one bolt of 2 × 12.
            Host.Submit("press secondary");
            Game.Tick(1.5f);
            Host.Submit("press special");
            Game.Tick(4f);

            string log = Game.Said("next_stage");
            Assert.Contains("Sasuke (Shippuden): ", log);
            Assert.Contains(" Heat Special 24 (", log);
            Assert.Contains("heat cashed: Kirin 1x, 2 heat (avg 2.0), 1 bolts; cold 0x;", log);
        }

        // Hit-stop freezes the victim's animator for a moment on a hit from him, then lets it go.
        [Fact]
        public void HitStopFreezesTheVictimBriefly()
        {
            Game.Fresh();
            CharacterBody enemy = Game.Sturdy(Game.Enemy(10f));
            Animator animator = enemy.modelLocator.modelTransform.GetComponent<Animator>();
            Host.Submit("press secondary");
            for (int i = 0; i < 60 && enemy.healthComponent.health == enemy.maxHealth; i++) World.Step();
            Assert.Equal(0f, animator.speed);
            Game.Tick(0.1f);
            Assert.Equal(1f, animator.speed);
        }
    }

    // The rules the gauge rests on: what fills it, its cap, what it does in the form.
    public class FormRuleTests
    {
        static float Gauge(CharacterBody player)
        {
            return FormGauge.Of(player).value;
        }

        [Fact]
        public void KillsFillTwoAnEliteEightABossOrChampionTwenty()
        {
            CharacterBody player = Game.Fresh();
            Game.Kill(player, Game.Enemy(20f));
            Assert.Equal(2f, Gauge(player));
            CharacterBody elite = Game.Enemy(20f);
            elite.isElite = true;
            Game.Kill(player, elite);
            Assert.Equal(10f, Gauge(player));
            CharacterBody boss = Game.Enemy(20f);
            boss.isBoss = true;
            Game.Kill(player, boss);
            Assert.Equal(30f, Gauge(player));
            Game.Kill(player, Host.SpawnEnemy(20f, "TitanMaster"));
            Assert.Equal(50f, Gauge(player));
        }

        [Fact]
        public void TheGaugeStopsAtOneHundred()
        {
            CharacterBody player = Game.Fresh();
            FormGauge.Add(player, 98f);
            Host.Submit("press secondary");
            Game.Tick(0.1f);
            Assert.Equal(100f, Gauge(player));
            Assert.Equal(100, player.GetBuffCount(CursedSealContent.gaugeBuff));
        }

        [Fact]
        public void InTheFormSkillsFillNothingButKillsStillDo()
        {
            CharacterBody player = Game.EnterForm(Game.Fresh());
            float before = Gauge(player);
            float since = Time.time;
            Host.Submit("press secondary");
            Game.Tick(0.1f);
            // Only the drain, at 5 a second.
            Assert.Equal(before - 5f * (Time.time - since), Gauge(player), 2);

            before = Gauge(player);
            since = Time.time;
            Game.Kill(player, Game.Enemy(20f));
            Assert.Equal(before + 2f - 5f * (Time.time - since), Gauge(player), 2);
        }

        [Fact]
        public void FormStatesEndWithTheForm()
        {
            CharacterBody player = Game.EnterForm(Game.Fresh());
            Host.Submit("press special");
            Assert.IsType<SealPhoenix>(Game.State(player, "Weapon"));
            Host.Submit("key X");
            Game.Tick(0.05f);
            Assert.IsType<Idle>(Game.State(player, "Weapon"));
        }

        [Fact]
        public void EnteringRaisesTheTransformedBondSignal()
        {
            var raised = new List<CharacterBody>();
            Action<Kizuna.Signal> handler = signal => raised.Add(signal.source);
            Kizuna.On("SasukeShippuden.Transformed", handler);
            try
            {
                CharacterBody player = Game.EnterForm(Game.Fresh());
                Assert.Equal(new[] { player }, raised);
            }
            finally
            {
                Kizuna.handlers["SasukeShippuden.Transformed"].Remove(handler);
            }
        }
    }
}
