/*
 * Names the sound bank and the event names for each voice cue, with one string array per cue.
 * Every event is Play_SasukeShippuden_, then the cue, then an index counted from 0. The Form
 * arrays follow the same pattern for their own cues.
 */
namespace SasukeShippudenMod.Survivors.SasukeShippuden
{
    // the voice cues, by move (Wwise event names)
    public static class SasukeVoiceLines
    {
        public const string bank = "SasukeShippuden_Voices";
        /// <summary>
        /// The bank name with ".bnk" added; the two strings need to stay in step.
        /// </summary>
        public const string resource = "SasukeShippuden_Voices.bnk";

        /// <summary>
        /// Four variants, indexed 0 to 3. Cues with a single variant still use an array, so every
        /// cue has the same string[] type.
        /// </summary>
        public static readonly string[] Grunt =
        {
            "Play_SasukeShippuden_Grunt_0", "Play_SasukeShippuden_Grunt_1",
            "Play_SasukeShippuden_Grunt_2", "Play_SasukeShippuden_Grunt_3"
        };

        public static readonly string[] Finisher =
        {
            "Play_SasukeShippuden_Finisher_0", "Play_SasukeShippuden_Finisher_1",
            "Play_SasukeShippuden_Finisher_2"
        };

        public static readonly string[] ChidoriBlade = { "Play_SasukeShippuden_ChidoriBlade_0" };
        public static readonly string[] Dive = { "Play_SasukeShippuden_Dive_0" };
        public static readonly string[] Katon = { "Play_SasukeShippuden_Katon_0" };
        public static readonly string[] Chidori = { "Play_SasukeShippuden_Chidori_0" };
        public static readonly string[] Kirin = { "Play_SasukeShippuden_Kirin_0" };
        public static readonly string[] ChidoriSpear = { "Play_SasukeShippuden_ChidoriSpear_0" };
        public static readonly string[] Intro = { "Play_SasukeShippuden_Intro_0" };
        /// <summary>
        /// Three lobby lines, indexed 0 to 2.
        /// </summary>
        public static readonly string[] Lobby =
        {
            "Play_SasukeShippuden_Lobby_0", "Play_SasukeShippuden_Lobby_1", "Play_SasukeShippuden_Lobby_2"
        };
        public static readonly string[] AwakenReady = { "Play_SasukeShippuden_AwakenReady_0" };
        public static readonly string[] Awaken = { "Play_SasukeShippuden_Awaken_0" };
        public static readonly string[] AwakenEnd = { "Play_SasukeShippuden_AwakenEnd_0" };
        public static readonly string[] Hurt = { "Play_SasukeShippuden_Hurt_0", "Play_SasukeShippuden_Hurt_1" };
        public static readonly string[] Death = { "Play_SasukeShippuden_Death_0" };

        /// <summary>
        /// Four variants, like Grunt, under FormGrunt names. FormFinisher below has two entries
        /// where Finisher has three.
        /// </summary>
        public static readonly string[] FormGrunt =
        {
            "Play_SasukeShippuden_FormGrunt_0", "Play_SasukeShippuden_FormGrunt_1",
            "Play_SasukeShippuden_FormGrunt_2", "Play_SasukeShippuden_FormGrunt_3"
        };
        public static readonly string[] FormFinisher =
        {
            "Play_SasukeShippuden_FormFinisher_0", "Play_SasukeShippuden_FormFinisher_1"
        };
        public static readonly string[] FormAirFire = { "Play_SasukeShippuden_FormAirFire_0" };
        public static readonly string[] FormFlap = { "Play_SasukeShippuden_FormFlap_0", "Play_SasukeShippuden_FormFlap_1" };
        public static readonly string[] FormThrow = { "Play_SasukeShippuden_FormThrow_0" };
        public static readonly string[] FormHurt = { "Play_SasukeShippuden_FormHurt_0", "Play_SasukeShippuden_FormHurt_1" };
        public static readonly string[] FormDeath = { "Play_SasukeShippuden_FormDeath_0" };
    }
}
