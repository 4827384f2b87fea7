using System.Linq;
using BepInEx.Configuration;
using EntityStates.FalseSonBoss;
using RoR2;
using SasukeShippudenMod.Forms;
using SasukeShippudenMod.Survivors.SasukeShippuden.Components;
using SasukeShippudenMod.Survivors.SasukeShippuden.CursedSeal;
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
            CharacterBody player = Game.Fresh();
            player.skinIndex = 2;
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

        static GameEndingDef Win()
        {
            GameEndingDef ending = ScriptableObject.CreateInstance<GameEndingDef>();
            ending.isWin = true;
            return ending;
        }

        // Job 53: beating the game on Monsoon as Sasuke unlocks Naruto's Outfit.
        [Fact]
        public void MonsoonWinUnlocksNarutosOutfit()
        {
            Start();
            Run.instance.selectedDifficulty = DifficultyIndex.Hard;
            Run.instance.BeginGameOver(Win());
            Game.Tick(0.1f);
            Assert.Equal(new[] { "Skins.Quanenia.SasukeShippuden.Mastery" }, AchievementManager.unlockedUnlockables);
        }

        // Obliteration takes the body first and ends the run a moment later; it still counts.
        [Fact]
        public void ObliteratingOnMonsoonUnlocksNarutosOutfitAfterTheBodyIsGone()
        {
            CharacterBody player = Start();
            Run.instance.selectedDifficulty = DifficultyIndex.Hard;
            Object.Destroy(player.gameObject);
            Game.Tick(1f);
            Run.instance.BeginGameOver(RoR2Content.GameEndings.ObliterationEnding);
            Game.Tick(0.1f);
            Assert.Equal(new[] { "Skins.Quanenia.SasukeShippuden.Mastery" }, AchievementManager.unlockedUnlockables);
        }

        [Fact]
        public void AWinOnRainstormOrALossOnMonsoonUnlocksNothing()
        {
            Start();
            Run.instance.BeginGameOver(Win());
            Run.instance.selectedDifficulty = DifficultyIndex.Hard;
            Run.instance.BeginGameOver(ScriptableObject.CreateInstance<GameEndingDef>());
            Game.Tick(0.1f);
            Assert.Empty(AchievementManager.unlockedUnlockables);
        }

        // Job 54: the False Son's death, while Sasuke is tracked, unlocks Hebi.
        [Fact]
        public void FalseSonsDeathUnlocksHebi()
        {
            Start();
            CharacterBody falseSon = Game.Enemy(20f);
            EntityStateMachine.FindByCustomName(falseSon.gameObject, "Body").SetNextState(new SkyJumpDeathState());
            Game.Tick(0.1f);
            Assert.Equal(new[] { "Skins.Quanenia.SasukeShippuden.FalseSon" }, AchievementManager.unlockedUnlockables);
        }

        // Job 55: a Kirin that cashes 50 heat unlocks Chidori Eisō, the special's second variant.
        [Fact]
        public void KirinCashingFiftyHeatUnlocksEiso()
        {
            CharacterBody player = Start();
            Heat.Add(player, 50f);
            player.inputBank.Hold("special", 0f);
            Game.Tick(0.5f);
            Assert.Equal(new[] { "Skills.Quanenia.SasukeShippuden.Eiso" }, AchievementManager.unlockedUnlockables);
            Assert.Equal("Skills.Quanenia.SasukeShippuden.Eiso", player.skillLocator.special.skillFamily.variants[1].unlockableDef.cachedName);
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

        // Job 56: killing a champion while transformed unlocks Kuchiyose Daija (Manda), the
        // utility's second variant.
        [Fact]
        public void KillingAChampionWhileTransformedUnlocksManda()
        {
            CharacterBody player = Start();
            FormGauge.Add(player, 100f);
            KeyboardShortcut.Press(KeyCode.X);
            Game.Tick(1f);
            Assert.True(CursedSealContent.IsTransformed(player));

            CharacterBody champion = Game.Enemy(2f);
            champion.isChampion = true;
            Kill(champion, player);
            Game.Tick(0.1f);
            Assert.Equal(new[] { "Skills.Quanenia.SasukeShippuden.Manda" }, AchievementManager.unlockedUnlockables);
            Assert.Equal("Skills.Quanenia.SasukeShippuden.Manda", player.skillLocator.utility.skillFamily.variants[1].unlockableDef.cachedName);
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
