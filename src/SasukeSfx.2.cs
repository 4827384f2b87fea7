/*
 * Names the sound bank and lists the play-event names for each of the mod's sound effects, with
 * one array per effect. SasukeSounds passes these arrays to StormVoice.Sfx together with a stock
 * fallback event, so each array holds the variants of a single effect.
 */
using SasukeShippudenMod.Modules;

namespace SasukeShippudenMod.Survivors.SasukeShippuden
{
    public static class SasukeSfx
    {
        /// <summary>
        /// resource is bank plus the .bnk extension, so the two must be renamed together.
        /// </summary>
        public const string bank = "SasukeShippuden_Sfx";
        public const string resource = "SasukeShippuden_Sfx.bnk";

        /// <summary>
        /// Arrays with several entries number their variants from _0. The entries are plain event
        /// names, and nothing here checks that a name exists in the bank.
        /// </summary>
        public static readonly string[] KusanagiSwing = { "Play_SasukeShippudenSfx_KusanagiSwing_0", "Play_SasukeShippudenSfx_KusanagiSwing_1", "Play_SasukeShippudenSfx_KusanagiSwing_2" };
        public static readonly string[] KusanagiHit = { "Play_SasukeShippudenSfx_KusanagiHit_0", "Play_SasukeShippudenSfx_KusanagiHit_1", "Play_SasukeShippudenSfx_KusanagiHit_2" };
        /// <summary>
        /// readonly fixes only the array reference; single elements can still be reassigned at
        /// runtime and would then change for every reader.
        /// </summary>
        public static readonly string[] BladeCrackle = { "Play_SasukeShippudenSfx_BladeCrackle_0" };
        public static readonly string[] BladeLightningHit = { "Play_SasukeShippudenSfx_BladeLightningHit_0" };
        public static readonly string[] NatureFire = { "Play_SasukeShippudenSfx_NatureFire_0" };
        public static readonly string[] NatureLightning = { "Play_SasukeShippudenSfx_NatureLightning_0" };
        public static readonly string[] FireBreath = { "Play_SasukeShippudenSfx_FireBreath_0" };
        /// <summary>
        /// FireBlast, ChidoriDash, ChidoriBlast and ClawBigSwing each carry two variants, and
        /// KusanagiSwing and KusanagiHit carry three.
        /// </summary>
        public static readonly string[] FireBlast = { "Play_SasukeShippudenSfx_FireBlast_0", "Play_SasukeShippudenSfx_FireBlast_1" };
        /// <summary>
        /// SasukeSounds reads this array for its dragonRoar property, not for a property named
        /// after it.
        /// </summary>
        public static readonly string[] GreatFireball = { "Play_SasukeShippudenSfx_GreatFireball_0" };
        public static readonly string[] GroundFire = { "Play_SasukeShippudenSfx_GroundFire_0" };
        public static readonly string[] ChidoriGather = { "Play_SasukeShippudenSfx_ChidoriGather_0" };
        public static readonly string[] ChidoriDash = { "Play_SasukeShippudenSfx_ChidoriDash_0", "Play_SasukeShippudenSfx_ChidoriDash_1" };
        public static readonly string[] ChidoriBlast = { "Play_SasukeShippudenSfx_ChidoriBlast_0", "Play_SasukeShippudenSfx_ChidoriBlast_1" };
        public static readonly string[] StormBolt = { "Play_SasukeShippudenSfx_StormBolt_0" };
        public static readonly string[] KirinCast = { "Play_SasukeShippudenSfx_KirinCast_0" };
        public static readonly string[] KirinStrike = { "Play_SasukeShippudenSfx_KirinStrike_0" };
        public static readonly string[] SealBurst = { "Play_SasukeShippudenSfx_SealBurst_0" };
        public static readonly string[] SealEnd = { "Play_SasukeShippudenSfx_SealEnd_0" };
        public static readonly string[] ClawSwing = { "Play_SasukeShippudenSfx_ClawSwing_0" };
        public static readonly string[] ClawBigSwing = { "Play_SasukeShippudenSfx_ClawBigSwing_0", "Play_SasukeShippudenSfx_ClawBigSwing_1" };
        public static readonly string[] Flap = { "Play_SasukeShippudenSfx_Flap_0" };
        public static readonly string[] Phoenix = { "Play_SasukeShippudenSfx_Phoenix_0" };
    }
}
