using System;
using System.Linq;
using RoR2;
using SasukeShippudenMod.Survivors.SasukeShippuden;
using SasukeShippudenMod.Survivors.SasukeShippuden.Components;
using SasukeShippudenMod.Survivors.SasukeShippuden.SkillStates;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace SasukeShippudenMod.Tests
{
    // The survivor's kit: the spawn intro, the passives and the skills.
    public class KitTests
    {
        // The spawn intro hides him, lands Kirin with its bolts, reveals him and flares Chidori.
        [Fact]
        public void SpawnIntroLandsKirinAndFlaresChidori()
        {
            EffectManager.spawnedEffects.Clear();
            Util.playedSounds.Clear();
            int skyBolts = 0;
            bool hidden = false;
            Action watch = () =>
            {
                skyBolts = Math.Max(skyBolts, Object.FindObjectsOfType<SkyBolt>().Length);
                hidden |= Host.player && Host.player.HasBuff(RoR2Content.Buffs.HiddenInvincibility);
            };
            World.onUpdate += watch;
            CharacterBody player = Game.Fresh();
            World.onUpdate -= watch;

            GameObject[] spawned = EffectManager.spawnedEffects.Select(e => e.prefab).ToArray();
            Assert.Contains(SasukeAssets.kirinDragonEffect, spawned);
            Assert.Contains(SasukeAssets.kirinStrikeEffect, spawned);
            Assert.Contains(SasukeAssets.chidoriBurstEffect, spawned);
            // Four bolts around him and one on him at the strike.
            Assert.Equal(5, spawned.Count(p => p == SasukeAssets.boltImpactEffect));
            Assert.True(skyBolts > 0);
            Assert.Contains(SasukeVoiceLines.Intro[0], Util.playedSounds);
            Assert.True(hidden);
            Assert.False(player.HasBuff(RoR2Content.Buffs.HiddenInvincibility));
            Assert.Equal(0, player.modelLocator.modelTransform.GetComponent<CharacterModel>().invisibilityCount);
            Assert.Equal(player.maxHealth, player.healthComponent.health);
        }

        // A current-marked blow sends 0.4× lightning to the nearest other enemy and one bounce
        // on (never back to the struck one, nor further), and hastens a recharging Kirin by 0.15 s.
        [Fact]
        public void CurrentBlowChainsToTheNextEnemiesAndHastensKirin()
        {
            CharacterBody player = Game.Fresh();
            // Kirin cast at nothing in reach: it is recharging.
            Host.Submit("press special");
            Game.Tick(0.5f);
            GenericSkill kirin = player.skillLocator.special;
            CharacterBody[] row = new[] { 3f, 6f, 9f, 12f }.Select(ahead => Game.Sturdy(Game.Enemy(ahead))).ToArray();
            float recharged = kirin.rechargeStopwatch, since = Time.fixedTime;
            using (Hits hits = new Hits())
            {
                Host.Submit("press primary");
                Game.Tick(0.5f);
                Assert.Equal(Game.Damage(1.6), hits.On(row[0]));
                Assert.Equal(Game.Damage(0.4), hits.On(row[1]));
                Assert.Equal(Game.Damage(0.4), hits.On(row[2]));
                Assert.Empty(hits.On(row[3]));
                Assert.Equal(0.3f, hits.reports.Single(r => r.victimBody == row[1]).damageInfo.procCoefficient);
            }
            Assert.Equal(recharged + (Time.fixedTime - since) + 0.15f, kirin.rechargeStopwatch, 3);
        }

        // A kill by the thrust's 800 force is shoved a further 2000.
        [Fact]
        public void ThrustKillIsShovedFurther()
        {
            CharacterBody player = Game.Fresh();
            // Out of the four blows' reach, inside the thrust's after its lunge.
            CharacterBody enemy = Game.Enemy(12f);
            Game.Swing(4);
            enemy.healthComponent.health = 1f;
            Vector3 velocity = Vector3.zero;
            Action<DamageReport> died = r => velocity = r.victimBody.characterMotor.velocity;
            GlobalEventManager.onCharacterDeathGlobal += died;
            Game.Swing(1);
            GlobalEventManager.onCharacterDeathGlobal -= died;
            // (800 + 2000) / the body's mass of 100.
            Assert.Equal(28f, velocity.magnitude, 3);
        }

        // A fire-marked hit heats by its proc coefficient; the burn it lights heats 0.2 a tick.
        [Fact]
        public void FireballHitHeatsAndItsBurnKeepsHeating()
        {
            CharacterBody player = Game.Fresh();
            Game.Sturdy(Game.Enemy(10f));
            using (Hits hits = new Hits())
            {
                Host.Submit("press secondary");
                for (int n = 0; n < 120 && hits.reports.Count == 0; n++) World.Step();
                Assert.Equal(1, Heat.Known(player));
                // Five burn ticks and one or two of the ground fire's, 0.2 each.
                Game.Tick(1f);
                Assert.Equal(2, Heat.Known(player));
            }
        }

        // The HUD's Awake hook puts the fire head beside the crosshair: dim without heat, lit with "×N"
        // and flaring as heat arrives.
        [Fact]
        public void HudShowsHeatBesideTheCrosshair()
        {
            CharacterBody player = Game.Fresh();
            string hud = Game.Said("hud");
            Assert.Contains("MainContainer/SasukeNatureHud: image texSasukeShippudenFireNatureIcon tinted RGBA(1.000, 1.000, 1.000, 0.350)", hud);
            Assert.DoesNotContain("SasukeHeatLabel", hud);

            Heat.Add(player, 3f);
            World.Step();
            hud = Game.Said("hud");
            Assert.Contains("SasukeNatureHud: image texSasukeShippudenFireNatureIcon lit scale 1.6", hud);
            Assert.Contains("SasukeNatureHud/SasukeHeatLabel: \"×3\"", hud);
            Game.Tick(0.5f);
            Assert.Contains("SasukeNatureHud: image texSasukeShippudenFireNatureIcon lit\n", Game.Said("hud"));
        }

        // Five presses run the four Kusanagi blows and the Chidori-tō thrust, each window at
        // its coefficient, all on a lone Lemurian 3 m ahead: his lunges stop at its body.
        [Fact]
        public void PrimaryComboRunsFourBlowsAndTheThrust()
        {
            CharacterBody player = Game.Fresh();
            CharacterBody enemy = Game.Enemy(3f);
            Util.playedSounds.Clear();
            using (Hits hits = new Hits())
            {
                Game.Swing(5);
                Assert.Equal(Game.Damage(1.6, 1, 1, 0.7, 0.7, 1.3, 1.8, 4.5), hits.On(enemy, 1f));
            }
            // A swing sound for each window of the four blows: 1 + 2 + 3 + 1.
            Assert.Equal(7, Util.playedSounds.Count(s => SasukeSfx.KusanagiSwing.Contains(s)));
        }

        // In the air a blow lunges at the enemy ahead, holds his fall and strikes 0.9× a window.
        [Fact]
        public void AirBlowLungesAtTheEnemyAndHoldsTheFall()
        {
            CharacterBody player = Game.Fresh();
            CharacterBody enemy = Game.Sturdy(Game.Enemy(6f));
            Host.Submit("press jump");
            // Falling again, his feet level with the enemy's head.
            Game.Tick(0.9f);
            float height = player.footPosition.y;
            using (Hits hits = new Hits())
            {
                Host.Submit("press primary");
                Game.Tick(0.45f);
                Assert.Equal(Game.Damage(0.9, 0.9), hits.On(enemy));
            }
            // Held up through the blow: he came down less than a metre.
            Assert.InRange(player.footPosition.y, height - 1f, height);
            // 2 m short of the enemy, within the 5 m most.
            Assert.InRange(player.transform.position.z, 3f, 3.5f);
        }

        // Looking steeply down in the air (aim) he dives and blasts 3× where he lands.
        [Fact]
        public void LookingDownInTheAirDivesAndBlastsOnLanding()
        {
            CharacterBody player = Game.Fresh();
            CharacterBody enemy = Game.Sturdy(Game.Enemy(5f));
            Host.Submit("press jump");
            Game.Tick(0.3f);
            Host.Submit("aim 0 -0.8 0.6");
            using (Hits hits = new Hits())
            {
                Host.Submit("press primary");
                Game.Tick(0.1f);
                Assert.IsType<KusanagiDive>(Game.State(player, "Body"));
                Game.Tick(0.5f);
                Assert.Equal(Game.Damage(3), hits.On(enemy));
            }
            Assert.True(player.characterMotor.isGrounded);
        }

        // A tap of Katon throws the fireball: 5× in its blast, force 1500, setting the enemy alight.
        [Fact]
        public void KatonTapFiresAFireballThatBurnsTheEnemy()
        {
            Game.Fresh();
            CharacterBody enemy = Game.Sturdy(Game.Enemy(10f));
            using (Hits hits = new Hits())
            {
                Host.Submit("press secondary");
                Game.Tick(0.5f);
                DamageReport blast = hits.reports.First();
                Assert.Equal(5f * 12f, blast.damageDealt, 3);
                Assert.Equal(1500f, blast.damageInfo.force.magnitude, 1);
                Assert.Equal(DamageSource.Secondary, blast.damageInfo.damageType.damageSource);
            }
            Assert.True(enemy.HasBuff(RoR2Content.Buffs.OnFire));
        }

        // Holding Katon through the seals (speed halved) throws the Great Fireball: 3× passing, 8× bursting.
        [Fact]
        public void KatonHoldThrowsTheGreatFireballThatPassesAndBursts()
        {
            CharacterBody player = Game.Fresh();
            // Passed at 40 m; the burst comes at about 45 m.
            CharacterBody enemy = Game.Sturdy(Game.Enemy(40f));
            using (Hits hits = new Hits())
            {
                Host.Submit("press secondary 0.5");
                Game.Tick(0.3f);
                Assert.Equal(7.5f / 2f, player.moveSpeed, 3);
                Game.Tick(2f);
                Assert.Equal(Game.Damage(0.375 * 8, 8), hits.On(enemy, 1f));
            }
        }

        // The fireball's blast leaves a ground fire ticking 0.3× six times, each igniting.
        [Fact]
        public void FireballLeavesAGroundFireThatTicksSixTimes()
        {
            Game.Fresh();
            CharacterBody enemy = Game.Sturdy(Game.Enemy(10f));
            using (Hits hits = new Hits())
            {
                Host.Submit("press secondary");
                Game.Tick(4f);
                DamageReport[] ticks = hits.reports.Where(r => r.victimBody == enemy && r.damageInfo.procCoefficient == 0.2f).ToArray();
                Assert.Equal(Game.Damage(0.3, 0.3, 0.3, 0.3, 0.3, 0.3), ticks.Select(r => Math.Round(r.damageDealt, 2)));
                Assert.All(ticks, r => Assert.NotEqual(DamageType.Generic, r.damageInfo.damageType.damageType & DamageType.IgniteOnHit));
            }
        }

        // Chidori rushes about 20 m invincible, 3× with stun to what it crosses, and bursts 2× at its end.
        [Fact]
        public void ChidoriRushesThroughAnEnemyAndBursts()
        {
            CharacterBody player = Game.Fresh();
            // Beside his line: a body in it would stop him.
            CharacterBody crossed = Game.Sturdy(Game.Enemy(10f));
            crossed.transform.position += Vector3.right * 1.5f;
            // Past the rush's reach, inside the 4 m burst.
            CharacterBody atEnd = Game.Sturdy(Game.Enemy(24f));
            using (Hits hits = new Hits())
            {
                Host.Submit("press utility");
                Game.Tick(0.2f);
                Assert.True(player.HasBuff(RoR2Content.Buffs.HiddenInvincibility));
                Game.Tick(0.8f);
                Assert.Equal(Game.Damage(3), hits.On(crossed, 1f));
                Assert.Equal(Game.Damage(2), hits.On(atEnd, 1f));
            }
            Assert.InRange(player.transform.position.z, 19f, 21f);
            Assert.False(player.HasBuff(RoR2Content.Buffs.HiddenInvincibility));
            Assert.Equal(1, player.skillLocator.utility.stock);
        }

        // Manda, earned and picked in the lobby, roots him invincible while the coil pushes 1×,
        // releases at 2.5 s, and covers him 1 s more.
        [Fact]
        public void MandaCoilsHimInvincibleThenReleases()
        {
            CharacterBody player = UnlockTests.MandaRun(Game.Fresh());
            CharacterBody enemy = Game.Sturdy(Game.Enemy(4f));
            using (Hits hits = new Hits())
            {
                Host.Submit("press utility");
                Game.Tick(0.5f);
                Assert.IsType<KuchiyoseManda>(Game.State(player, "Body"));
                Assert.True(player.HasBuff(RoR2Content.Buffs.HiddenInvincibility));
                // The push's 2400 force drives it out of the 6 m reach of the next ones.
                Assert.Equal(Game.Damage(1), hits.On(enemy));
                Assert.Equal(0.5f, hits.reports.Single().damageInfo.procCoefficient);
            }
            Game.Tick(2.1f);
            Assert.IsType<MandaRelease>(Game.State(player, "Body"));
            Game.Tick(0.7f);
            Assert.IsType<SasukeShippudenMain>(Game.State(player, "Body"));
            Assert.True(player.HasBuff(RoR2Content.Buffs.HiddenInvincibility));
            Game.Tick(0.4f);
            Assert.False(player.HasBuff(RoR2Content.Buffs.HiddenInvincibility));
        }

        // Kirin spends all heat: 30 heat widens the 10× strike to 12 m and drops 15 bolts of 2×.
        [Fact]
        public void KirinSpendsHeatOnAWiderStrikeAndBolts()
        {
            CharacterBody player = Game.Fresh();
            CharacterBody aimed = Game.Sturdy(Game.Enemy(20f));
            // 11 m from the strike: outside 9 m, inside 9 + 0.1 × 30.
            CharacterBody edge = Game.Sturdy(Game.Enemy(31f));
            Heat.Add(player, 30f);
            int skyBolts = 0;
            Action watch = () => skyBolts = Math.Max(skyBolts, Object.FindObjectsOfType<SkyBolt>().Length);
            World.onUpdate += watch;
            using (Hits hits = new Hits())
            {
                Host.Submit("press special");
                Game.Tick(0.2f);
                Assert.Equal(0, Heat.Known(player));
                Game.Tick(4.5f);
                Assert.Equal(Game.Damage(new[] { 10.0 }.Concat(Enumerable.Repeat(2.0, 15)).ToArray()), hits.On(aimed));
                Assert.Equal(Game.Damage(10), hits.On(edge));
            }
            World.onUpdate -= watch;
            Assert.True(skyBolts > 0);
        }

        // Eisō, earned and picked in the lobby, pierces 4×, bursts (8 + 0.3 × heat)×, branches 2× per
        // 4 heat to others first; no chains.
        [Fact]
        public void EisoSpearBurstsAndBranchesOnHeat()
        {
            CharacterBody player = UnlockTests.EisoRun(Game.Fresh());
            CharacterBody aimed = Game.Sturdy(Game.Enemy(20f));
            CharacterBody aside = Game.Sturdy(Game.Enemy(10f));
            aside.transform.position += Vector3.right * 5f;
            Heat.Add(player, 8f);
            using (Hits hits = new Hits())
            {
                Host.Submit("press special");
                Game.Tick(1f);
                Assert.Equal(Game.Damage(4, 8 + 0.3 * 8, 2), hits.On(aimed));
                Assert.Equal(Game.Damage(2), hits.On(aside));
                Assert.DoesNotContain(hits.reports, r => r.damageInfo.procCoefficient == 0.3f);
            }
            Assert.Equal(0, Heat.Known(player));
        }

        // The combo draws the blade trail, lights the blade's current, leaves slash arcs and the thrust's lance.
        [Fact]
        public void ComboDrawsTheTrailArcsAndLance()
        {
            CharacterBody player = Game.Fresh();
            Transform model = player.modelLocator.modelTransform;
            bool trail = false;
            int arcs = 0, lances = 0;
            Action watch = () =>
            {
                TrailRenderer renderer = model.GetComponentInChildren<TrailRenderer>();
                trail |= renderer && renderer.emitting && renderer.sharedMaterial == SasukeAssets.bladeTrailMaterial;
                arcs = Math.Max(arcs, Object.FindObjectsOfType<SlashArc>().Length);
                lances = Math.Max(lances, Object.FindObjectsOfType<LightningBolt>().Length);
            };
            World.onUpdate += watch;
            Game.Swing(5);
            World.onUpdate -= watch;
            Assert.True(trail);
            Assert.True(arcs > 0);
            Assert.True(lances > 0);
            Assert.Contains(model.GetComponentsInChildren<Transform>(), t => t.name == SasukeAssets.bladeCurrentPrefab.name + "(Clone)");
        }
    }

    // Which hits heat Sasuke (SasukeShippudenSurvivor.OnServerDamageDealt, Heat).
    public class HeatSourceTests
    {
        // A primary blow heats by its proc coefficient, though not fire-marked, once the enemy burns;
        // each stack lasts 20 seconds from when it was gained.
        [Fact]
        public void BlowOnABurningEnemyHeatsByItsProcForTwentySeconds()
        {
            CharacterBody player = Game.Fresh();
            CharacterBody enemy = Game.Sturdy(Game.Enemy(3f));
            Game.Swing(1);
            Assert.Equal(0, Heat.Known(player));
            // Past the combo's grace, so the next press is the first blow again.
            Game.Tick(1f);
            Burn(enemy);
            Game.Swing(1);
            Assert.Equal(1, Heat.Known(player));
            Game.Tick(19.3f);
            Assert.Equal(1, Heat.Known(player));
            Game.Tick(0.4f);
            Assert.Equal(0, Heat.Known(player));
        }

        // Special-slot hits never heat through a burning enemy: Kirin's 10× strike adds nothing.
        [Fact]
        public void SpecialHitOnABurningEnemyDoesNotHeat()
        {
            CharacterBody player = Game.Fresh();
            CharacterBody enemy = Game.Sturdy(Game.Enemy(20f));
            Burn(enemy);
            using (Hits hits = new Hits())
            {
                Host.Submit("press special");
                Game.Tick(1f);
                Assert.Equal(Game.Damage(10), hits.On(enemy, 1f));
            }
            Assert.Equal(0, Heat.Known(player));
        }

        // A burn of 1.5 s on the enemy, its own.
        static void Burn(CharacterBody enemy)
        {
            InflictDotInfo info = new InflictDotInfo
            {
                attackerObject = enemy.gameObject,
                victimObject = enemy.gameObject,
                dotIndex = DotController.DotIndex.Burn,
                duration = 1.5f
            };
            DotController.InflictDot(ref info);
        }
    }

    // Where the blade's current chains (SasukeShippudenSurvivor.Chain).
    public class ChainTargetTests
    {
        // The only other enemy stands 16.5 m from the struck one.
        [Fact]
        public void NoChainBeyondFifteenMetres()
        {
            Game.Fresh();
            Game.Sturdy(Game.Enemy(3f));
            CharacterBody beyond = Game.Sturdy(Game.Enemy(19.5f));
            using (Hits hits = new Hits())
            {
                Game.Swing(1);
                Assert.Empty(hits.On(beyond));
            }
        }

        // Fire hits are not current: the fireball's enemy passes nothing to one 10 m on.
        [Fact]
        public void FireHitsDoNotChain()
        {
            Game.Fresh();
            Game.Sturdy(Game.Enemy(10f));
            CharacterBody next = Game.Sturdy(Game.Enemy(20f));
            using (Hits hits = new Hits())
            {
                Host.Submit("press secondary");
                Game.Tick(1f);
                Assert.Empty(hits.On(next));
            }
        }

        // The chain keeps the slot of the hit that sent it: a Chidori rush's is utility.
        [Fact]
        public void ChainKeepsTheSkillSlotOfTheHit()
        {
            Game.Fresh();
            // Beside his line: a body in it would stop him, and the burst on it would chain again.
            Game.Sturdy(Game.Enemy(10f)).transform.position += Vector3.right * 1.5f;
            CharacterBody aside = Game.Sturdy(Game.Enemy(10f));
            aside.transform.position += Vector3.right * 7.5f;
            using (Hits hits = new Hits())
            {
                Host.Submit("press utility");
                Game.Tick(1f);
                Assert.Equal(Game.Damage(0.4), hits.On(aside));
                Assert.Equal(DamageSource.Utility, hits.reports.Single(r => r.victimBody == aside).damageInfo.damageType.damageSource);
            }
        }
    }
}
