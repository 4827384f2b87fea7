/*
 * Supplies the event names Sasuke's skills play. Fixed constants name stock game events directly,
 * while each property hands one action's take array from SasukeSfx to StormVoice.Sfx along with a
 * stock event as the fallback.
 */
using EntityStates;
using RoR2;
using RoR2.Skills;
using SasukeShippudenMod.Modules;
using UnityEngine;

namespace SasukeShippudenMod.Survivors.SasukeShippuden
{
    public static class SasukeSounds
    {
        // The game's sound banks whose events the fallbacks below use.
        public static readonly string[] soundbanks = new string[] { "char_Merc", "char_Mage", "char_loader", "char_Commando", "char_Croco", "char_bandit2", "char_VoidSurvivor" };

        /// <summary>
        /// These four have no take in Sasuke's own bank and always name a stock event.
        /// </summary>
        public const string kirinRoar = "Play_magmaWorm_spawn_VO";
        public const string summonManda = "Play_bandit2_shift_exit";
        public const string mandaCharge = "Play_loader_shift_release";
        public const string mandaSlam = "Play_acrid_shift_land";

        // Named actions resolve to their own event, with an in-engine fallback.
        public static string kusanagiSwing { get { return StormVoice.Sfx(SasukeSfx.KusanagiSwing, "Play_merc_sword_swing"); } }
        /// <summary>
        /// These are getters, not fields, so StormVoice.Sfx runs again on each read instead of once
        /// at load.
        /// </summary>
        public static string kusanagiHit { get { return StormVoice.Sfx(SasukeSfx.KusanagiHit, "Play_merc_sword_impact"); } }
        public static string bladeCrackle { get { return StormVoice.Sfx(SasukeSfx.BladeCrackle, "Play_mage_m1_cast_lightning"); } }
        public static string bladeLightningHit { get { return StormVoice.Sfx(SasukeSfx.BladeLightningHit, "Play_mage_m1_impact_lightning"); } }
        public static string fireBreath { get { return StormVoice.Sfx(SasukeSfx.FireBreath, "Play_lemurianBruiser_m1_shoot"); } }
        public static string fireBlast { get { return StormVoice.Sfx(SasukeSfx.FireBlast, "Play_lemurianBruiser_m1_explode"); } }
        public static string groundFire { get { return StormVoice.Sfx(SasukeSfx.GroundFire, "Play_item_proc_igniteOnKill"); } }
        /// <summary>
        /// dragonRoar draws on the GreatFireball takes, so the property name and the take name
        /// differ.
        /// </summary>
        public static string dragonRoar { get { return StormVoice.Sfx(SasukeSfx.GreatFireball, "Play_lemurianBruiser_spawn"); } }
        /// <summary>
        /// natureFire shares groundFire's fallback, and bladeCrackle, natureLightning and kirinCast
        /// share one lightning-cast fallback.
        /// </summary>
        public static string natureFire { get { return StormVoice.Sfx(SasukeSfx.NatureFire, "Play_item_proc_igniteOnKill"); } }
        public static string natureLightning { get { return StormVoice.Sfx(SasukeSfx.NatureLightning, "Play_mage_m1_cast_lightning"); } }
        /// <summary>
        /// The Chidori dash falls back on the mandaCharge constant above.
        /// </summary>
        public static string chidoriDash { get { return StormVoice.Sfx(SasukeSfx.ChidoriDash, mandaCharge); } }
        public static string chidoriBlast { get { return StormVoice.Sfx(SasukeSfx.ChidoriBlast, "Play_mage_m2_impact"); } }
        public static string stormBolt { get { return StormVoice.Sfx(SasukeSfx.StormBolt, "Play_item_use_lighningArm"); } }
        public static string kirinCast { get { return StormVoice.Sfx(SasukeSfx.KirinCast, "Play_mage_m1_cast_lightning"); } }
        public static string kirinStrike { get { return StormVoice.Sfx(SasukeSfx.KirinStrike, "Play_mage_R_lightningBlast"); } }
    }
}
