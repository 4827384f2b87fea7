using System.Linq;
using BepInEx.Configuration;
using RoR2;
using SasukeShippudenMod.Forms;
using SasukeShippudenMod.Survivors.SasukeShippuden.Components;
using SasukeShippudenMod.Survivors.SasukeShippuden.CursedSeal;
using SasukeShippudenMod.Survivors.SasukeShippuden.SkillStates;
using UnityEngine;
using Xunit;

namespace SasukeShippudenMod.Tests
{
    public class SkinTests
    {
        // Job 52: three skins on the model and the display; the two outfits are locked behind the
        // unlockables their achievements reward, and each skin shows its outfit and hides the others.
        [Fact]
        public void SkinsAreDefaultNarutosOutfitAndHebiWithTheTwoOutfitsLocked()
        {
            CharacterBody player = Game.Fresh();
            SkinDef[] skins = player.modelLocator.modelTransform.GetComponent<ModelSkinController>().skins;
            Assert.Equal(new[] { "DEFAULT_SKIN", "QUANENIA_SASUKESHIPPUDEN_SKIN_NARUTO_NAME", "QUANENIA_SASUKESHIPPUDEN_SKIN_HEBI_NAME" },
                skins.Select(skin => skin.nameToken));
            Assert.Null(skins[0].unlockableDef);
            Assert.Equal(AchievementManager.GetAchievementDef("QuaneniaSasukeShippudenClearGameMonsoon").unlockableRewardIdentifier, skins[1].unlockableDef.cachedName);
            Assert.Equal(AchievementManager.GetAchievementDef("QuaneniaSasukeShippudenClearMeridianEvent").unlockableRewardIdentifier, skins[2].unlockableDef.cachedName);
            Assert.All(skins.Skip(1), skin => Assert.NotNull(skin.icon));
            Assert.Equal(new[] { "SasukeSkinHebi:True", "SasukeShippudenBody:False", "SasukeSkinBody:False" },
                skins[2].gameObjectActivations.Select(a => a.gameObject.name + ":" + a.shouldActivate));

            SurvivorDef survivor = SurvivorCatalog.allSurvivorDefs.Single(s => s.bodyPrefab.name == "SasukeShippudenBody");
            Assert.Equal(skins, survivor.displayPrefab.GetComponent<ModelSkinController>().skins);
        }

        // SealWorn: a Hebi-skinned Sasuke transforms into the Hebi seal look, not the default one.
        [Fact]
        public void HebiSkinTransformsIntoTheHebiSeal()
        {
            CharacterBody player = UnlockTests.WearHebi();
            FormGauge.Add(player, 100f);
            KeyboardShortcut.Press(KeyCode.X);
            Game.Tick(1f);

            Assert.True(CursedSealContent.IsTransformed(player));
            ChildLocator children = player.modelLocator.modelTransform.GetComponent<ChildLocator>();
            Assert.True(children.FindChild("CursedSealHebi").gameObject.activeSelf);
            Assert.True(children.FindChild("CursedSealEyes").gameObject.activeSelf);
            Assert.False(children.FindChild("CursedSealBody").gameObject.activeSelf);
            Assert.False(children.FindChild("SasukeSkinHebi").gameObject.activeSelf);
        }
    }

    // Each test starts from a fresh profile, so a grant in one test (or in another area's) doesn't
    // hide the next. The achievements find the player's body as "SasukeShippudenBody": if the body's
    // registered name drifts from that, none of these grants.
    public class UnlockTests
    {
        static CharacterBody Start()
        {
            CharacterBody player = Game.Fresh();
            AchievementManager.NewProfile();
            return player;
        }

        // The model's outfit children that show.
        static string[] Worn(CharacterBody player)
        {
            ChildLocator children = player.modelLocator.modelTransform.GetComponent<ChildLocator>();
            return new[] { "SasukeShippudenBody", "SasukeSkinBody", "SasukeSkinHebi" }.Where(name => children.FindChild(name).gameObject.activeSelf).ToArray();
        }

        // The lobby's next run, ticked through the intro.
        static CharacterBody NewRun()
        {
            Host.Submit("new_run");
            Game.Tick(4f);
            return Host.player;
        }

        // Job 53: beating the game on Monsoon as Sasuke unlocks Naruto's Outfit, which the lobby
        // then lets him wear.
        [Fact]
        public void MonsoonWinUnlocksNarutosOutfit()
        {
            Start();
            Host.Submit("new_run monsoon");
            Host.Submit("game_over win");
            Assert.Equal(new[] { "Skins.Quanenia.SasukeShippuden.Mastery" }, AchievementManager.unlockedUnlockables);
            Host.Submit("loadout skin 1");
            Assert.Equal(new[] { "SasukeSkinBody" }, Worn(NewRun()));
        }

        // Obliteration takes the body first and ends the run a moment later; it still counts.
        [Fact]
        public void ObliteratingOnMonsoonUnlocksNarutosOutfitAfterTheBodyIsGone()
        {
            Start();
            Host.Submit("new_run monsoon");
            Object.Destroy(Host.player.gameObject);
            Game.Tick(1f);
            Run.instance.BeginGameOver(RoR2Content.GameEndings.ObliterationEnding);
            Game.Tick(0.1f);
            Assert.Equal(new[] { "Skins.Quanenia.SasukeShippuden.Mastery" }, AchievementManager.unlockedUnlockables);
        }

        [Fact]
        public void AWinOnRainstormOrALossOnMonsoonUnlocksNothing()
        {
            Start();
            Host.Submit("new_run monsoon");
            Host.Submit("game_over lose");
            Host.Submit("new_run rainstorm");
            Host.Submit("game_over win");
            Assert.Empty(AchievementManager.unlockedUnlockables);
            Assert.Contains("Naruto's Outfit is locked", BossTests.Said("loadout skin 1"));
        }

        // Unlocks Hebi by the False Son's death and starts a run wearing it, through the lobby.
        internal static CharacterBody WearHebi()
        {
            CharacterBody player = Start();
            Kill(Host.SpawnEnemy(20f, "FalseSonBossMaster"), player);
            Game.Tick(0.1f);
            Host.Submit("loadout skin 2");
            return NewRun();
        }

        // Job 54: the False Son's death, while Sasuke is tracked, unlocks Hebi.
        [Fact]
        public void FalseSonsDeathUnlocksHebi()
        {
            CharacterBody player = WearHebi();
            Assert.Equal(new[] { "Skins.Quanenia.SasukeShippuden.FalseSon" }, AchievementManager.unlockedUnlockables);
            Assert.Equal(new[] { "SasukeSkinHebi" }, Worn(player));
        }

        // Job 55: a Kirin that cashes 50 heat unlocks Chidori Eisō, which the lobby then lets him
        // take as his special.
        [Fact]
        public void KirinCashingFiftyHeatUnlocksEiso()
        {
            CharacterBody player = Start();
            Assert.Contains("Chidori Eisō is locked", BossTests.Said("loadout special 1"));
            Heat.Add(player, 50f);
            player.inputBank.Hold("special", 0f);
            Game.Tick(0.5f);
            Assert.Equal(new[] { "Skills.Quanenia.SasukeShippuden.Eiso" }, AchievementManager.unlockedUnlockables);

            Host.Submit("loadout special 1");
            NewRun();
            Game.Enemy(10f);
            Host.Submit("press special");
            Assert.IsType<ChidoriEiso>(EntityStateMachine.FindByCustomName(Host.player.gameObject, "Weapon").state);
        }

        [Fact]
        public void KirinCashingFortyNineHeatUnlocksNothing()
        {
            CharacterBody player = Start();
            Heat.Add(player, 49f);
            player.inputBank.Hold("special", 0f);
            Game.Tick(0.5f);
            Assert.Equal(0, Heat.Known(player));
            Assert.Empty(AchievementManager.unlockedUnlockables);
        }

        // Job 56: killing a champion while transformed unlocks Kuchiyose Daija (Manda), which the
        // lobby then lets him take as his utility.
        [Fact]
        public void KillingAChampionWhileTransformedUnlocksManda()
        {
            CharacterBody player = Start();
            FormGauge.Add(player, 100f);
            Host.Submit("key X");
            Game.Tick(1f);
            Assert.True(CursedSealContent.IsTransformed(player));

            Kill(Host.SpawnEnemy(2f, "TitanMaster"), player);
            Game.Tick(0.1f);
            Assert.Equal(new[] { "Skills.Quanenia.SasukeShippuden.Manda" }, AchievementManager.unlockedUnlockables);

            Host.Submit("loadout utility 1");
            NewRun();
            Host.Submit("press utility");
            Game.Tick(0.1f);
            Assert.IsType<KuchiyoseManda>(EntityStateMachine.FindByCustomName(Host.player.gameObject, "Body").state);
        }

        [Fact]
        public void ABossKilledUntransformedOrAPlainEnemyKilledTransformedUnlocksNothing()
        {
            CharacterBody player = Start();
            CharacterBody boss = Game.Enemy(2f);
            boss.isBoss = true;
            Kill(boss, player);

            FormGauge.Add(player, 100f);
            KeyboardShortcut.Press(KeyCode.X);
            Game.Tick(1f);
            Assert.True(CursedSealContent.IsTransformed(player));
            Kill(Game.Enemy(2f), player);
            Game.Tick(0.1f);
            Assert.Empty(AchievementManager.unlockedUnlockables);
        }

        // The player's killing blow.
        static void Kill(CharacterBody victim, CharacterBody attacker)
        {
            victim.healthComponent.TakeDamage(new DamageInfo
            {
                attacker = attacker.gameObject,
                damage = 100000f,
                position = victim.corePosition,
                procCoefficient = 1f
            });
            Assert.False(victim.healthComponent.alive);
        }
    }
}
