/*
 * Holds the names of Wwise events for voice lines, grouped in string arrays by moment, along with
 * the name of the bank that contains them. Each array holds one to four event names ending in _0
 * and counting upward. The groups whose names start with Form are a second set covering the same
 * kinds of moments with their own events.
 */
namespace SasukeShippudenMod.Survivors.SasukeShippuden
{
    /// <summary>
    /// readonly fixes only the array references, so the elements can still be written to through
    /// these fields; callers must leave them unchanged.
    /// </summary>
    public static class SasukeVoiceLines
    {
        // The Wwise sound bank and its resource file name.
        public const string bank = "SasukeShippuden_Voices";
        /// <summary>
        /// Concatenating two consts yields a const, here "SasukeShippuden_Voices.bnk", so renaming
        /// bank also renames the file name.
        /// </summary>
        public const string resource = bank + ".bnk";

        /// <summary>
        /// Four event names numbered _0 to _3, so any index into this array must stay below 4.
        /// </summary>
        public static readonly string[] Grunt = {
            "Play_SasukeShippuden_Grunt_0",
            "Play_SasukeShippuden_Grunt_1",
            "Play_SasukeShippuden_Grunt_2",
            "Play_SasukeShippuden_Grunt_3"
        };
        /// <summary>
        /// Three entries, so valid indices are 0 to 2.
        /// </summary>
        public static readonly string[] Finisher = {
            "Play_SasukeShippuden_Finisher_0",
            "Play_SasukeShippuden_Finisher_1",
            "Play_SasukeShippuden_Finisher_2"
        };
        /// <summary>
        /// Single-name groups keep the same string[] shape as the larger ones, so they can be
        /// handled the same way; index 0 is the only valid one.
        /// </summary>
        public static readonly string[] ChidoriBlade = { "Play_SasukeShippuden_ChidoriBlade_0" };
        public static readonly string[] Dive = { "Play_SasukeShippuden_Dive_0" };
        public static readonly string[] Katon = { "Play_SasukeShippuden_Katon_0" };
        public static readonly string[] Chidori = { "Play_SasukeShippuden_Chidori_0" };
        public static readonly string[] Kirin = { "Play_SasukeShippuden_Kirin_0" };
        public static readonly string[] Intro = { "Play_SasukeShippuden_Intro_0" };
        public static readonly string[] Lobby = { "Play_SasukeShippuden_Lobby_0", "Play_SasukeShippuden_Lobby_1" };
        public static readonly string[] AwakenReady = { "Play_SasukeShippuden_AwakenReady_0" };
        public static readonly string[] Awaken = { "Play_SasukeShippuden_Awaken_0" };
        public static readonly string[] AwakenEnd = { "Play_SasukeShippuden_AwakenEnd_0" };
        public static readonly string[] Hurt = { "Play_SasukeShippuden_Hurt_0", "Play_SasukeShippuden_Hurt_1" };
        public static readonly string[] Death = { "Play_SasukeShippuden_Death_0" };
        /// <summary>
        /// FormGrunt has four names like Grunt, while FormFinisher below has two where Finisher has
        /// three, so the indices of paired groups do not always line up.
        /// </summary>
        public static readonly string[] FormGrunt = {
            "Play_SasukeShippuden_FormGrunt_0",
            "Play_SasukeShippuden_FormGrunt_1",
            "Play_SasukeShippuden_FormGrunt_2",
            "Play_SasukeShippuden_FormGrunt_3"
        };
        public static readonly string[] FormFinisher = {
            "Play_SasukeShippuden_FormFinisher_0",
            "Play_SasukeShippuden_FormFinisher_1"
        };
        public static readonly string[] FormAirFire = { "Play_SasukeShippuden_FormAirFire_0" };
        public static readonly string[] FormFlap = { "Play_SasukeShippuden_FormFlap_0", "Play_SasukeShippuden_FormFlap_1" };
        public static readonly string[] FormThrow = { "Play_SasukeShippuden_FormThrow_0" };
        public static readonly string[] FormHurt = { "Play_SasukeShippuden_FormHurt_0", "Play_SasukeShippuden_FormHurt_1" };
        public static readonly string[] FormDeath = { "Play_SasukeShippuden_FormDeath_0" };
    }
}
