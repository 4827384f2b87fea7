/*
 * Entry point that BepInEx starts: Awake publishes this instance and gives the plugin's logger and
 * config file to the mod's Log and Config before the survivor is built. It then subscribes so that
 * the game's content manager gets a new ContentPacks provider each time it collects them.
 */
using BepInEx;
using RoR2.ContentManagement;
using SasukeShippudenMod.Modules;
using SasukeShippudenMod.Survivors.SasukeShippuden;

// Lets the game's attribute search find the [ConCommand] and [RegisterAchievement] classes.
[assembly: HG.Reflection.SearchableAttribute.OptIn]

namespace SasukeShippudenMod
{
    /// <summary>
    /// BepInEx loads this plugin only after these, and not at all when one of them is missing.
    /// </summary>
    [BepInDependency("com.bepis.r2api.prefab")]
    [BepInDependency("com.bepis.r2api.damagetype")]
    [BepInDependency("com.bepis.r2api.recalculatestats")]
    [BepInDependency("com.bepis.r2api.language")]
    [BepInDependency("KizunaMod")]
    [BepInPlugin(MODUID, MODNAME, MODVERSION)]
    public class SasukeShippudenPlugin : BaseUnityPlugin
    {
        public const string MODUID = "com.Quanenia.SasukeShippudenMod";
        public const string MODNAME = "SasukeShippudenMod";
        public const string MODVERSION = "1.0.0";

        public static SasukeShippudenPlugin instance;

        void Awake()
        {
            instance = this;

            Log.Init(Logger);
            Modules.Config.MyConfig = Config;

            // InitializeCharacter runs every other Init of the mod.
            new SasukeShippudenSurvivor().Initialize();

            ContentManager.collectContentPackProviders += (addContentPackProvider) => addContentPackProvider(new ContentPacks());
        }
    }
}
