using System.Linq;
using RoR2;
using RoR2.SurvivorMannequins;
using SasukeShippudenMod.Modules;
using UnityEngine;
using Xunit;

namespace SasukeShippudenMod.Tests
{
    public class AITests
    {
        // Spawned 12 m off, a monster Sasuke (the mod's master, on the monsters' team) fights under
        // the game's AI: it takes his first skill driver that holds, Kirin, and his skills hit the player.
        [Fact]
        public void MonsterSasukeFightsThePlayerWithHisSkills()
        {
            CharacterBody player = Game.Sturdy(Game.Fresh());
            Host.Submit("spawn_enemy 12 QuaneniaSasukeShippudenMonsterMaster");
            CharacterBody sasuke = CharacterBody.readOnlyInstancesList.Single(body => body != player);
            Assert.Equal(player.bodyIndex, sasuke.bodyIndex);
            Assert.Equal(TeamIndex.Monster, sasuke.teamComponent.teamIndex);
            Game.Tick(5f);
            Assert.Equal(0, sasuke.skillLocator.special.stock);
            Assert.True(player.healthComponent.health < player.maxHealth);
        }
    }

    public class LanguageTests
    {
        // The game's language setting: the survivor's texts shown afterwards are the Spanish ones.
        [Fact]
        public void SpanishSettingShowsTheSurvivorsSpanishTexts()
        {
            Game.Fresh();
            Host.Submit("language es-419");
            try
            {
                Assert.Contains("Sasuke (Shippuden), El vengador;", Game.Said("new_run"));
            }
            finally
            {
                Host.Submit("language en");
            }
        }
    }

    public class VoiceTests
    {
        // The sounds played since the given count.
        static string[] PlayedSince(int count)
        {
            return Util.playedSounds.Skip(count).ToArray();
        }

        // A move says its voice line and plays its named sound from the mod's bank.
        [Fact]
        public void KirinSaysItsLineAndPlaysItsOwnCastSound()
        {
            Game.Fresh();
            int before = Util.playedSounds.Count;
            Host.Submit("press special");
            Game.Tick(0.1f);
            Assert.Contains("Play_SasukeShippuden_Kirin_0", PlayedSince(before));
            Assert.Contains("Play_SasukeShippudenSfx_KirinCast_0", PlayedSince(before));
        }

        // A plain line plays over what the speaker is saying; an exclusive one cuts it (150 ms fade).
        [Fact]
        public void ExclusiveLineCutsTheSpeakersLineAndAPlainOnePlaysOver()
        {
            CharacterBody player = Game.Fresh();
            int stopped = AkSoundEngine.stoppedPlayingIds.Count;
            Game.Hit(player, 0.16f);
            Game.Tick(0.1f);
            Assert.Equal(stopped, AkSoundEngine.stoppedPlayingIds.Count);

            // The hurt line's playing id: ids count played sounds from 1.
            uint hurt = (uint)(Util.playedSounds.FindLastIndex(sound => sound.StartsWith("Play_SasukeShippuden_Hurt_")) + 1);
            Host.Submit("press special");
            Game.Tick(0.1f);
            Assert.Equal(new[] { hurt }, AkSoundEngine.stoppedPlayingIds.Skip(stopped));
        }

        // The hurt line needs 15% of full health lost at once, and waits 4 s before the next.
        [Fact]
        public void HurtLineNeedsFifteenPercentAtOnceAndHasAFourSecondCooldown()
        {
            CharacterBody player = Game.Fresh();
            int before = Util.playedSounds.Count;
            Game.Hit(player, 0.14f);
            Game.Tick(0.1f);
            Assert.DoesNotContain(PlayedSince(before), sound => sound.StartsWith("Play_SasukeShippuden_Hurt_"));

            Game.Hit(player, 0.16f);
            Game.Tick(3.8f);
            Game.Hit(player, 0.16f);
            Game.Tick(0.1f);
            Assert.Single(PlayedSince(before), sound => sound.StartsWith("Play_SasukeShippuden_Hurt_"));

            Game.Tick(0.2f);
            Game.Hit(player, 0.16f);
            Game.Tick(0.1f);
            Assert.Equal(2, PlayedSince(before).Count(sound => sound.StartsWith("Play_SasukeShippuden_Hurt_")));
        }

        [Fact]
        public void DeathLinePlaysOnce()
        {
            CharacterBody player = Game.Fresh();
            int before = Util.playedSounds.Count;
            Game.Hit(player, 2f);
            Game.Tick(1f);
            Assert.Single(PlayedSince(before), sound => sound == "Play_SasukeShippuden_Death_0");
        }

        // Without the mod's sfx bank the named sounds fall back to the game's own events.
        [Fact]
        public void MissingSfxBankFallsBackToTheGamesEvents()
        {
            CharacterBody player = Game.Fresh();
            AkSoundEngine.missingBanks.Add("SasukeShippuden_Sfx.bnk");
            try
            {
                StormVoice.Init("SasukeShippuden_Voices.bnk", "SasukeShippuden_Sfx.bnk");
                int before = Util.playedSounds.Count;
                Host.Submit("press special");
                Game.Tick(0.1f);
                Assert.Contains("Play_mage_m1_cast_lightning", PlayedSince(before));
                Assert.DoesNotContain("Play_SasukeShippudenSfx_KirinCast_0", PlayedSince(before));
            }
            finally
            {
                AkSoundEngine.missingBanks.Clear();
                StormVoice.Init("SasukeShippuden_Voices.bnk", "SasukeShippuden_Sfx.bnk");
            }
        }

        // The character-select display says a lobby quote after 0.25 s, unless it stands in
        // another player's slot.
        [Fact]
        public void LobbyQuoteOnTheLocalPlayersDisplayOnly()
        {
            Game.Fresh();
            GameObject display = SurvivorCatalog.allSurvivorDefs.Single(s => s.bodyPrefab.name == "SasukeShippudenBody").displayPrefab;
            SurvivorMannequinSlotController otherSlot = new GameObject("OtherSlot").AddComponent<SurvivorMannequinSlotController>();
            otherSlot.networkUser = new GameObject("OtherUser").AddComponent<NetworkUser>();
            int before = Util.playedSounds.Count;
            Object.Instantiate(display, otherSlot.transform);
            Object.Instantiate(display);
            Game.Tick(0.2f);
            Assert.Empty(PlayedSince(before));
            Game.Tick(0.1f);
            Assert.Single(PlayedSince(before), sound => sound.StartsWith("Play_SasukeShippuden_Lobby_"));
        }
    }
}
