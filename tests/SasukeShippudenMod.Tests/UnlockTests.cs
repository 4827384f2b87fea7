using System.Linq;
using RoR2;
using SasukeShippudenMod.Survivors.SasukeShippuden;
using SasukeShippudenMod.Survivors.SasukeShippuden.Components;
using SasukeShippudenMod.Survivors.SasukeShippuden.CursedSeal;
using UnityEngine;
using Xunit;

namespace SasukeShippudenMod.Tests
{
    public class SkinTests
    {
        // The three skins, as the summary lists them; the default outfit shows, and the lobby
        // refuses the two others until their achievements unlock them.
        [Fact]
        public void SkinsAreDefaultNarutosOutfitAndHebiWithTheTwoOutfitsLocked()
        {
            CharacterBody player = UnlockTests.Start();
            Assert.Contains("Skins: Default, Naruto's Outfit, Hebi", Host.Summary());
            Assert.Equal(new[] { "SasukeShippudenBody" }, UnlockTests.Worn(player));
            Assert.Contains("Naruto's Outfit is locked", Game.Said("loadout skin 1"));
            Assert.Contains("Hebi is locked", Game.Said("loadout skin 2"));
        }

        // SealWorn: a Hebi-skinned Sasuke transforms into the Hebi seal look, not the default one.
        [Fact]
        public void HebiSkinTransformsIntoTheHebiSeal()
        {
            CharacterBody player = Game.EnterForm(UnlockTests.WearHebi());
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
        internal static CharacterBody Start()
        {
            CharacterBody player = Game.Fresh();
            AchievementManager.NewProfile();
            return player;
        }

        // The model's outfit children that show.
        internal static string[] Worn(CharacterBody player)
        {
            ChildLocator children = player.modelLocator.modelTransform.GetComponent<ChildLocator>();
            return new[] { "SasukeShippudenBody", "SasukeSkinBody", "SasukeSkinHebi" }.Where(name => children.FindChild(name).gameObject.activeSelf).ToArray();
        }

        // The lobby's next run, ticked through the intro, with no crit rolls as in Game.Fresh.
        static CharacterBody NewRun()
        {
            Host.Submit("new_run");
            Game.Tick(4f);
            Host.player.baseCrit = 0f;
            Host.player.RecalculateStats();
            return Host.player;
        }

        // Unlocks Hebi by the False Son's death and starts a run wearing it, through the lobby.
        internal static CharacterBody WearHebi()
        {
            CharacterBody player = Start();
            Game.Kill(player, Host.SpawnEnemy(20f, "FalseSonBossMaster"));
            Host.Submit("loadout skin 2");
            return NewRun();
        }

        // Earns Chidori Eisō as a player would (a Kirin that cashes 50 heat), picks it in the lobby and
        // starts the next run with it.
        internal static CharacterBody EisoRun(CharacterBody player)
        {
            Heat.Add(player, 50f);
            Host.Submit("press special");
            Game.Tick(0.5f);
            Host.Submit("loadout special 1");
            return NewRun();
        }

        // Earns Kuchiyose Daija as a player would (a champion killed in the form), picks it in the lobby
        // and starts the next run with it.
        internal static CharacterBody MandaRun(CharacterBody player)
        {
            Game.EnterForm(player);
            Game.Kill(player, Host.SpawnEnemy(2f, "TitanMaster"));
            Host.Submit("loadout utility 1");
            return NewRun();
        }

        // Beating the game on Monsoon as Sasuke unlocks Naruto's Outfit, which the lobby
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
        }

        // The False Son's death, while Sasuke is tracked, unlocks Hebi, which the lobby then
        // lets him wear.
        [Fact]
        public void FalseSonsDeathUnlocksHebi()
        {
            CharacterBody player = WearHebi();
            Assert.Equal(new[] { "Skins.Quanenia.SasukeShippuden.FalseSon" }, AchievementManager.unlockedUnlockables);
            Assert.Equal(new[] { "SasukeSkinHebi" }, Worn(player));
        }

        // A Kirin that cashes 49 heat unlocks nothing; one that cashes 50 unlocks Chidori Eisō,
        // which the lobby then lets him take as his special.
        [Fact]
        public void KirinCashingFiftyHeatUnlocksEiso()
        {
            CharacterBody player = Start();
            Heat.Add(player, 49f);
            Host.Submit("press special");
            // Past Kirin's 10 s recharge.
            Game.Tick(10f);
            Assert.Empty(AchievementManager.unlockedUnlockables);
            Assert.Contains("Chidori Eisō is locked", Game.Said("loadout special 1"));

            player = EisoRun(player);
            Assert.Equal(new[] { "Skills.Quanenia.SasukeShippuden.Eiso" }, AchievementManager.unlockedUnlockables);
            Assert.Same(SasukeShippudenSurvivor.eisoSkill, player.skillLocator.special.skillDef);
        }

        // Killing a champion while transformed unlocks Kuchiyose Daija (Manda), which the
        // lobby then lets him take as his utility.
        [Fact]
        public void KillingAChampionWhileTransformedUnlocksManda()
        {
            CharacterBody player = MandaRun(Start());
            Assert.Equal(new[] { "Skills.Quanenia.SasukeShippuden.Manda" }, AchievementManager.unlockedUnlockables);
            Assert.Equal("SasukeShippudenManda", player.skillLocator.utility.skillDef.skillName);
        }

        [Fact]
        public void AChampionKilledUntransformedOrAPlainEnemyKilledTransformedUnlocksNothing()
        {
            CharacterBody player = Start();
            Game.Kill(player, Host.SpawnEnemy(2f, "TitanMaster"));
            Game.EnterForm(player);
            Assert.True(CursedSealContent.IsTransformed(player));
            Game.Kill(player, Game.Enemy(2f));
            Game.Tick(0.1f);
            Assert.Empty(AchievementManager.unlockedUnlockables);
        }
    }
}
