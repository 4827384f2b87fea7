using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BepInEx.Configuration;
using EntityStates;
using KizunaMod;
using RoR2;
using RoR2.UI;
using SasukeShippudenMod.Forms;
using SasukeShippudenMod.Survivors.SasukeShippuden.Components;
using SasukeShippudenMod.Survivors.SasukeShippuden.CursedSeal;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace SasukeShippudenMod.Tests
{
    // Section B of the jobs: the Cursed Seal form, its skills, HUD icon, mastery and key, and the diagnostics.
    public class CursedSealTests
    {
        // A fresh player in the form with a full gauge, as kills and skills would fill it, past the 0.6 s entrance.
        internal static CharacterBody Transformed()
        {
            CharacterBody player = Game.Fresh();
            FormGauge.Add(player, 100f);
            KeyboardShortcut.Press(KeyCode.X);
            Game.Tick(0.7f);
            return player;
        }

        // The enemy with 10000 health, so that no hit kills it and each shows as an exact loss.
        internal static CharacterBody Sturdy(CharacterBody enemy)
        {
            enemy.baseMaxHealth = 10000f;
            enemy.RecalculateStats();
            enemy.healthComponent.health = enemy.maxHealth;
            return enemy;
        }

        internal static EntityState State(CharacterBody body, string machine)
        {
            return EntityStateMachine.FindByCustomName(body.gameObject, machine).state;
        }

        internal static bool InForm(CharacterBody body)
        {
            return body.HasBuff(CursedSealContent.formBuff);
        }

        // Job 16: skills and a kill fill the gauge; X at 25 or more runs the entrance, the form's skills replace
        // his own and the gauge drains; X again reverts, the leftover becoming heat.
        [Fact]
        public void FormKeyAtAQuarterGaugeEntersTheCursedSealAndAgainReverts()
        {
            CharacterBody player = Game.Fresh();
            CharacterBody enemy = Game.Enemy(3f);
            foreach (string skill in new[] { "secondary", "utility", "utility", "special" })
            {
                player.inputBank.Hold(skill, 0f);
                Game.Tick(1f);
            }
            // Four uses at 6, and the enemy's death at 2.
            Assert.False(enemy.healthComponent.alive);
            Assert.Equal(26, player.GetBuffCount(CursedSealContent.gaugeBuff));

            CharacterBody near = Game.Enemy(5f);
            KeyboardShortcut.Press(KeyCode.X);
            Game.Tick(0.3f);
            Assert.IsType<CursedSealEnter>(State(player, "Body"));
            Assert.True(InForm(player));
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
            KeyboardShortcut.Press(KeyCode.X);
            Game.Tick(0.05f);
            Assert.IsType<CursedSealRevert>(State(player, "Body"));
            Assert.False(InForm(player));
            Assert.Equal(0, player.GetBuffCount(CursedSealContent.gaugeBuff));
            Assert.Equal("SasukeShippudenKusanagi", skills.primary.skillDef.skillName);
            Assert.Equal("SasukeShippudenKirin", skills.special.skillDef.skillName);
            // About 20.7 was left: half of it, 10 heat.
            Assert.Equal(heat + 10, Heat.Known(player));
        }

        // Job 16: running the gauge dry ends the form in 4 s of exhaustion: slower, one jump fewer, and no heat.
        [Fact]
        public void AnEmptyGaugeRevertsIntoExhaustion()
        {
            CharacterBody player = Game.Fresh();
            FormGauge.Add(player, 25f);
            KeyboardShortcut.Press(KeyCode.X);
            // 0.25 s to the burst, then 25 at 5 a second.
            Game.Tick(5.5f);
            Assert.False(InForm(player));
            Assert.True(player.HasBuff(CursedSealContent.exhaustedBuff));
            Assert.Equal(7.5f / 1.43f, player.moveSpeed, 3);
            Assert.Equal(1, player.maxJumpCount);
            Assert.Equal(0, Heat.Known(player));

            Game.Tick(4f);
            Assert.False(player.HasBuff(CursedSealContent.exhaustedBuff));
            Assert.Equal(7.5f, player.moveSpeed, 3);
            Assert.Equal(2, player.maxJumpCount);
        }

        // Job 17: Seal Blows strikes for 2.2× on the ground; after a Wing Beat, in the air, claw and fire take turns.
        [Fact]
        public void SealBlowsStrikesAndAfterAWingBeatAlternatesClawAndFire()
        {
            CharacterBody player = Transformed();
            CharacterBody enemy = Sturdy(Game.Enemy(2f));
            player.inputBank.Hold("primary", 0f);
            Game.Tick(0.3f);
            Assert.Equal(10000f - 2.2f * 12f, enemy.healthComponent.health, 2);
            Game.Tick(0.5f);

            player.inputBank.Hold("utility", 0f);
            Game.Tick(0.3f);
            player.inputBank.Hold("primary", 0f);
            Game.Tick(0.05f);
            Assert.IsType<SealAirClaw>(State(player, "Weapon"));
            Game.Tick(0.7f);
            player.inputBank.Hold("primary", 0f);
            Game.Tick(0.05f);
            Assert.IsType<SealAirFire>(State(player, "Weapon"));
        }

        // Job 18: Seal Chidori gathers, rushes at the enemy and bursts on it for 11×.
        [Fact]
        public void SealChidoriRushesAndBurstsOnTheEnemy()
        {
            CharacterBody player = Transformed();
            CharacterBody enemy = Sturdy(Game.Enemy(10f));
            player.inputBank.Hold("secondary", 0f);
            Game.Tick(1f);
            Assert.Equal(10000f - 11f * 12f, enemy.healthComponent.health, 2);
            // It stopped short of the enemy, where the burst went off.
            Assert.InRange(player.transform.position.z, 6f, 9f);
        }

        // Job 19: Wing Beat dashes about 15 m, invincible, pushes without damage and opens Wing Fury for 4 s.
        [Fact]
        public void WingBeatDashesPushesAndOpensWingFury()
        {
            CharacterBody player = Transformed();
            CharacterBody enemy = Sturdy(Game.Enemy(3f));
            // Beside his line: a body in it would block the dash.
            enemy.transform.position += Vector3.right * 1.5f;
            Vector3 start = player.transform.position;
            player.inputBank.Hold("utility", 0f);
            Game.Tick(0.1f);
            Assert.IsType<SealFlap>(State(player, "Body"));
            Assert.True(player.HasBuff(RoR2Content.Buffs.HiddenInvincibility));
            Game.Tick(0.2f);
            Assert.InRange((player.transform.position - start).magnitude, 14f, 16f);
            Assert.True(player.HasBuff(CursedSealContent.wingFuryBuff));
            Assert.Equal(10000f, enemy.healthComponent.health);
            Assert.NotEqual(Vector3.zero, enemy.characterMotor.velocity);
            Game.Tick(4f);
            Assert.False(player.HasBuff(CursedSealContent.wingFuryBuff));
        }

        // Job 20: Phoenix Flower throws six fire shuriken that find the enemy: 2.5× each, and it burns.
        [Fact]
        public void PhoenixFlowerThrowsSixBurningShuriken()
        {
            CharacterBody player = Transformed();
            CharacterBody enemy = Sturdy(Game.Enemy(10f));
            var hits = new List<float>();
            Action<DamageReport> record = report =>
            {
                if (report.victimBody == enemy && report.damageInfo.damageType.damageSource == DamageSource.Special) hits.Add(report.damageDealt);
            };
            GlobalEventManager.onServerDamageDealt += record;
            try
            {
                player.inputBank.Hold("special", 0f);
                Game.Tick(0.6f);
            }
            finally
            {
                GlobalEventManager.onServerDamageDealt -= record;
            }
            Assert.Equal(new[] { 30f, 30f, 30f, 30f, 30f, 30f }, hits);
            Assert.True(enemy.HasBuff(RoR2Content.Buffs.OnFire));
        }

        // Job 21: in the form he ignores fall damage; in the air holding Jump hovers, sprinting dashes at 2.2× his
        // move speed, and otherwise he falls at no more than 3 m/s.
        [Fact]
        public void FormFlightHoversDashesAndFallsSlowly()
        {
            CharacterBody player = Transformed();
            Assert.True((player.bodyFlags & CharacterBody.BodyFlags.IgnoreFallDamage) != 0);
            CharacterMotor motor = player.characterMotor;

            player.inputBank.Hold("jump", 1f);
            Game.Tick(1f);
            Assert.False(motor.isGrounded);
            Assert.Equal(Vector3.zero, motor.velocity);

            player.inputBank.moveVector = Vector3.forward;
            player.inputBank.Hold("sprint", 1f);
            Game.Tick(1f);
            Assert.Equal(7.5f * 1.45f * 2.2f, motor.velocity.z, 3);

            player.inputBank.moveVector = Vector3.zero;
            Game.Tick(0.5f);
            Assert.Equal(-3f, motor.velocity.y, 3);
        }

        // Job 22: the HUD's Awake hook adds the form slot above the special: the gauge's percent, the key, greyed
        // until usable, then lit with a flash and a sound, and a glow while transformed.
        [Fact]
        public void HudShowsTheFormSlotAboveTheSpecial()
        {
            CharacterBody player = Game.Fresh();
            // The run's HUD: four skill icons in a row, 120 apart.
            Transform slot = HUD.readOnlyInstanceList.Single().GetComponentsInChildren<Transform>(true).Single(t => t.name == "FormSlot");
            // The special's column, its picture 0.75 icon heights above the row.
            Assert.Equal(new Vector3(360f, 175f, 0f), slot.localPosition);
            Image picture = slot.Find("IconImage").GetComponent<Image>();
            Assert.Equal("0", slot.Find("CooldownText").GetComponent<TextMeshProUGUI>().text);
            Assert.Equal("X", slot.Find("SkillKeyText").GetComponent<TextMeshProUGUI>().text);
            Assert.NotEqual(Color.white, picture.color);

            FormGauge.Add(player, 30f);
            World.Step();
            Assert.Equal("30", slot.Find("CooldownText").GetComponent<TextMeshProUGUI>().text);
            Assert.Equal(Color.white, picture.color);
            Assert.True(slot.Find("FlashPanel").gameObject.activeSelf);
            Assert.Equal("Play_UI_cooldownRefresh", Util.playedSounds.Last());

            KeyboardShortcut.Press(KeyCode.X);
            Game.Tick(0.7f);
            Image glow = slot.Find("FormGlow").GetComponent<Image>();
            Assert.True(glow.enabled);
            Assert.Equal(0.6f, glow.color.a, 3);
        }

        // Job 23: 5% of the damage dealt is experience; the first level (125) gives +4% damage, and the gauge fills
        // 1.25% faster.
        [Fact]
        public void FormMasteryLevelsFromDamageAndRaisesDamageAndFill()
        {
            CharacterBody player = Game.Fresh();
            CharacterBody enemy = Sturdy(Game.Enemy(20f));
            enemy.healthComponent.TakeDamage(new DamageInfo { attacker = player.gameObject, damage = 3000f, position = enemy.corePosition, procCoefficient = 0f });
            Game.Tick(0.05f);
            Assert.Equal(1, FormMastery.Level(player));
            Assert.Equal(12f * 1.04f, player.damage, 3);

            player.inputBank.Hold("secondary", 0f);
            Game.Tick(0.05f);
            Assert.Equal(6f * 1.0125f, FormGauge.Of(player).value, 3);
        }

        // Job 24: the "Cursed Seal / Form key" option is written to the plug-in's config file as X;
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
                Assert.False(InForm(player));
                Host.Submit("key F");
                Game.Tick(0.5f);
                Assert.True(InForm(player));
            }
            finally
            {
                File.WriteAllText(path, defaults);
                Host.plugin.Config.Reload();
            }
        }

        // Job 59: the stage's damage report names heat bolts "Heat Special" and ends with the heat-cash counters.
        [Fact]
        public void DamageMeterReportsHeatBoltsAndHeatStatsAtTheNextStage()
        {
            CharacterBody player = Game.Fresh();
            Sturdy(Game.Enemy(10f));
            // The fireball's hits make 2 heat; Kirin spends it on one bolt of 2 × 12.
            player.inputBank.Hold("secondary", 0f);
            Game.Tick(1.5f);
            player.inputBank.Hold("special", 0f);
            Game.Tick(4f);

            string log = BossTests.Said("next_stage");
            Assert.Contains("Sasuke (Shippuden): ", log);
            Assert.Contains(" Heat Special 24 (", log);
            Assert.Contains("heat cashed: Kirin 1x, 2 heat (avg 2.0), 1 bolts; cold 0x;", log);
        }

        // Job 59: hit-stop freezes the victim's animator for a moment on a hit from him, then lets it go.
        [Fact]
        public void HitStopFreezesTheVictimBriefly()
        {
            CharacterBody player = Game.Fresh();
            CharacterBody enemy = Sturdy(Game.Enemy(10f));
            Animator animator = enemy.modelLocator.modelTransform.GetComponent<Animator>();
            player.inputBank.Hold("secondary", 0f);
            for (int i = 0; i < 60 && enemy.healthComponent.health == enemy.maxHealth; i++) World.Step();
            Assert.Equal(0f, animator.speed);
            Game.Tick(0.1f);
            Assert.Equal(1f, animator.speed);
        }
    }

    // The rules the gauge rests on: what fills it and what doesn't, its cap and threshold, its drain and leftover.
    public class FormRuleTests
    {
        static void Kill(CharacterBody player, CharacterBody enemy)
        {
            enemy.healthComponent.TakeDamage(new DamageInfo { attacker = player.gameObject, damage = 100000f, position = enemy.corePosition, procCoefficient = 0f });
            World.Step();
        }

        static float Gauge(CharacterBody player)
        {
            return FormGauge.Of(player).value;
        }

        [Fact]
        public void ThePrimaryFillsNothingAndOtherSkillsSix()
        {
            CharacterBody player = Game.Fresh();
            player.inputBank.Hold("primary", 0f);
            Game.Tick(0.1f);
            Assert.Equal(0f, Gauge(player));
            player.inputBank.Hold("secondary", 0f);
            Game.Tick(0.1f);
            Assert.Equal(6f, Gauge(player));
        }

        [Fact]
        public void KillsFillTwoAnEliteEightABossOrChampionTwenty()
        {
            CharacterBody player = Game.Fresh();
            Kill(player, Game.Enemy(20f));
            Assert.Equal(2f, Gauge(player));
            CharacterBody elite = Game.Enemy(20f);
            elite.isElite = true;
            Kill(player, elite);
            Assert.Equal(10f, Gauge(player));
            CharacterBody boss = Game.Enemy(20f);
            boss.isBoss = true;
            Kill(player, boss);
            Assert.Equal(30f, Gauge(player));
            CharacterBody champion = Game.Enemy(20f);
            champion.isChampion = true;
            Kill(player, champion);
            Assert.Equal(50f, Gauge(player));
        }

        [Fact]
        public void TheGaugeStopsAtOneHundred()
        {
            CharacterBody player = Game.Fresh();
            FormGauge.Add(player, 98f);
            player.inputBank.Hold("secondary", 0f);
            Game.Tick(0.1f);
            Assert.Equal(100f, Gauge(player));
            Assert.Equal(100, player.GetBuffCount(CursedSealContent.gaugeBuff));
        }

        [Fact]
        public void InTheFormSkillsFillNothingButKillsStillDo()
        {
            CharacterBody player = CursedSealTests.Transformed();
            float before = Gauge(player);
            float since = Time.time;
            player.inputBank.Hold("secondary", 0f);
            Game.Tick(0.1f);
            // Only the drain, at 5 a second.
            Assert.Equal(before - 5f * (Time.time - since), Gauge(player), 3);

            before = Gauge(player);
            since = Time.time;
            Kill(player, Game.Enemy(20f));
            Assert.Equal(before + 2f - 5f * (Time.time - since), Gauge(player), 3);
        }

        [Fact]
        public void NothingFillsItWhileExhausted()
        {
            CharacterBody player = Game.Fresh();
            FormGauge.Add(player, 25f);
            KeyboardShortcut.Press(KeyCode.X);
            Game.Tick(5.5f);
            Assert.True(player.HasBuff(CursedSealContent.exhaustedBuff));
            player.inputBank.Hold("secondary", 0f);
            Kill(player, Game.Enemy(20f));
            Game.Tick(0.1f);
            Assert.Equal(0f, Gauge(player));
        }

        [Fact]
        public void TheKeyNeedsAQuarterOfTheGauge()
        {
            CharacterBody player = Game.Fresh();
            foreach (string skill in new[] { "secondary", "utility", "utility", "special" })
            {
                player.inputBank.Hold(skill, 0f);
                Game.Tick(1f);
            }
            Assert.Equal(24f, Gauge(player));
            KeyboardShortcut.Press(KeyCode.X);
            Game.Tick(0.5f);
            Assert.False(CursedSealTests.InForm(player));
            Assert.IsType<SasukeShippudenMod.Survivors.SasukeShippuden.SkillStates.SasukeShippudenMain>(CursedSealTests.State(player, "Body"));

            FormGauge.Add(player, 1f);
            KeyboardShortcut.Press(KeyCode.X);
            Game.Tick(0.5f);
            Assert.True(CursedSealTests.InForm(player));
        }

        [Fact]
        public void TheLeftoverTurnsIntoHeatAtHalfItsWorth()
        {
            CharacterBody player = Game.Fresh();
            FormGauge.Add(player, 60f);
            KeyboardShortcut.Press(KeyCode.X);
            Game.Tick(0.5f);
            KeyboardShortcut.Press(KeyCode.X);
            Game.Tick(0.05f);
            Assert.False(CursedSealTests.InForm(player));
            // About 58.7 was left: 29 heat, and no exhaustion.
            Assert.Equal(29, Heat.Known(player));
            Assert.False(player.HasBuff(CursedSealContent.exhaustedBuff));
        }

        [Fact]
        public void FormStatesEndWithTheForm()
        {
            CharacterBody player = CursedSealTests.Transformed();
            player.inputBank.Hold("special", 0f);
            World.Step();
            Assert.IsType<SealPhoenix>(CursedSealTests.State(player, "Weapon"));
            KeyboardShortcut.Press(KeyCode.X);
            Game.Tick(0.05f);
            Assert.IsType<Idle>(CursedSealTests.State(player, "Weapon"));
        }

        [Fact]
        public void EnteringRaisesTheTransformedBondSignal()
        {
            var raised = new List<CharacterBody>();
            Action<Kizuna.Signal> handler = signal => raised.Add(signal.source);
            Kizuna.On("SasukeShippuden.Transformed", handler);
            try
            {
                CharacterBody player = CursedSealTests.Transformed();
                Assert.Equal(new[] { player }, raised);
            }
            finally
            {
                Kizuna.handlers["SasukeShippuden.Transformed"].Remove(handler);
            }
        }

        [Fact]
        public void MasteryCountsAHitForNoMoreThanTheVictimsHealth()
        {
            CharacterBody player = Game.Fresh();
            // 5% of 3000 would be a level; capped at the victim's 100 health it is 5 experience.
            CharacterBody enemy = Game.Enemy(20f);
            enemy.healthComponent.TakeDamage(new DamageInfo { attacker = player.gameObject, damage = 3000f, position = enemy.corePosition, procCoefficient = 0f });
            Game.Tick(0.05f);
            Assert.Equal(0, FormMastery.Level(player));
        }
    }
}
