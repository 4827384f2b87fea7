/*
 * Exposes one sound-event name per skill effect by passing a SasukeSfx variant array and a stock
 * game event to StormVoice.Sfx. It also provides a fixed roar event and a list of stock character
 * soundbank names.
 */
using SasukeShippudenMod.Modules;

namespace SasukeShippudenMod.Survivors.SasukeShippuden
{
    public static class SasukeSounds
    {
        /// <summary>
        /// These are expression-bodied properties, so StormVoice.Sfx runs again on every read. A
        /// caller that needs the same name twice should keep the first result.
        /// </summary>
        public static string kusanagiSwing => StormVoice.Sfx(SasukeSfx.KusanagiSwing, "Play_merc_sword_swing");
        public static string kusanagiHit => StormVoice.Sfx(SasukeSfx.KusanagiHit, "Play_merc_sword_impact");
        public static string bladeCrackle => StormVoice.Sfx(SasukeSfx.BladeCrackle, "Play_mage_m1_cast_lightning");
        public static string bladeLightningHit => StormVoice.Sfx(SasukeSfx.BladeLightningHit, "Play_mage_m1_impact_lightning");
        public static string fireBreath => StormVoice.Sfx(SasukeSfx.FireBreath, "Play_lemurianBruiser_m1_shoot");
        public static string fireBlast => StormVoice.Sfx(SasukeSfx.FireBlast, "Play_lemurianBruiser_m1_explode");
        public static string groundFire => StormVoice.Sfx(SasukeSfx.GroundFire, "Play_item_proc_igniteOnKill");
        public static string dragonRoar => StormVoice.Sfx(SasukeSfx.GreatFireball, "Play_lemurianBruiser_spawn");
        /// <summary>
        /// natureFire and groundFire share the same fallback event, as do bladeCrackle,
        /// natureLightning and kirinCast.
        /// </summary>
        public static string natureFire => StormVoice.Sfx(SasukeSfx.NatureFire, "Play_item_proc_igniteOnKill");
        public static string natureLightning => StormVoice.Sfx(SasukeSfx.NatureLightning, "Play_mage_m1_cast_lightning");
        public static string chidoriDash => StormVoice.Sfx(SasukeSfx.ChidoriDash, "Play_loader_shift_release");
        public static string chidoriBlast => StormVoice.Sfx(SasukeSfx.ChidoriBlast, "Play_mage_m2_impact");
        public static string stormBolt => StormVoice.Sfx(SasukeSfx.StormBolt, "Play_item_use_lighningArm");
        public static string kirinCast => StormVoice.Sfx(SasukeSfx.KirinCast, "Play_mage_m1_cast_lightning");
        public static string kirinStrike => StormVoice.Sfx(SasukeSfx.KirinStrike, "Play_mage_R_lightningBlast");

        /// <summary>
        /// This is a constant that is not routed through StormVoice.Sfx, so it always names this
        /// stock event.
        /// </summary>
        public const string kirinRoar = "Play_magmaWorm_spawn_VO";

        public static readonly string[] soundbanks = new[]
        {
            "char_Merc",
            "char_Mage",
            "char_loader",
            "char_Commando",
            "char_Croco",
            "char_bandit2",
            "char_VoidSurvivor",
        };
    }
}
