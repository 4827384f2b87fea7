using System.IO;
using RoR2;
using UnityEngine;

namespace SasukeShippudenMod.Modules
{
    /// <summary>
    /// Voice lines and sound takes from the mod's own Wwise banks. The banks sit next to the
    /// plug-in's assembly.
    /// </summary>
    public static class StormVoice
    {
        /// <summary>
        /// Set once the sfx bank has loaded; until then Sfx hands out the game's own events.
        /// </summary>
        static bool sfxLoaded;

        public static void Init(string voiceBankFile, string sfxBankFile)
        {
            AkSoundEngine.AddBasePath(Path.GetDirectoryName(typeof(StormVoice).Assembly.Location));
            // A voice bank that fails to load leaves its lines silent; nothing else depends on it.
            AkSoundEngine.LoadBank(voiceBankFile, out _);
            sfxLoaded = AkSoundEngine.LoadBank(sfxBankFile, out _) == AKRESULT.AK_Success;
        }

        /// <summary>
        /// With the given chance, plays one of the lines at random on the speaker. An exclusive
        /// line cuts whatever the speaker is saying; a plain one plays over it.
        /// </summary>
        public static void Say(GameObject speaker, string[] lines, float chance = 1f, bool exclusive = true)
        {
            if (Random.value > chance)
            {
                return;
            }
            if (exclusive)
            {
                VoiceBox.Hush(speaker);
            }
            VoiceBox.Speak(speaker, Util.PlaySound(lines[Random.Range(0, lines.Length)], speaker));
        }

        /// <summary>
        /// A random take from the mod's sfx bank, or the game's fallback event when that bank is
        /// not loaded.
        /// </summary>
        public static string Sfx(string[] takes, string fallback)
        {
            return sfxLoaded ? takes[Random.Range(0, takes.Length)] : fallback;
        }
    }
}
