/*
 * One xUnit test starts a fresh game and checks that the mod's content pack, found by its MODUID,
 * lists the survivor, that BodyCatalog knows its body and that the player body starts with 120 max
 * health in SasukeShippudenMain.
 */
using System.Linq;
using RoR2;
using RoR2.ContentManagement;
using Xunit;

namespace SasukeShippudenMod.Tests
{
    public class SurvivorTests
    {
        // The plug-in's start registers the survivor, whose body spawns as the local player.
        [Fact]
        public void PluginStartRegistersTheSurvivor()
        {
            CharacterBody player = Game.Fresh();
            // Single throws unless exactly one loaded pack has the mod's identifier, so a pack
            // that is missing or registered twice fails the test at this step.
            ContentPack pack = ContentManager.allLoadedContentPacks.Single(p => p.identifier == SasukeShippudenPlugin.MODUID);
            Assert.Contains(pack.survivorDefs, s => s.bodyPrefab.name == "SasukeShippudenBody");
            Assert.NotEqual(BodyIndex.None, BodyCatalog.FindBodyIndex("SasukeShippudenBody"));
            Assert.Equal(120f, player.maxHealth);
            Assert.Equal("SasukeShippudenMain", EntityStateMachine.FindByCustomName(player.gameObject, "Body").state.GetType().Name);
        }
    }
}
