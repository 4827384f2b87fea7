using System.Collections.Generic;
using UnityEngine;

namespace SasukeShippudenMod.Modules
{
    /// <summary>
    /// The line each speaker is currently saying, by its Wwise playing id, so that it can be cut.
    /// </summary>
    public static class VoiceBox
    {
        static readonly Dictionary<GameObject, uint> speaking = new Dictionary<GameObject, uint>();

        public static void Speak(GameObject speaker, uint playingId)
        {
            speaking[speaker] = playingId;
        }

        /// <summary>
        /// Stops the speaker's current line, if any.
        /// </summary>
        public static void Hush(GameObject speaker)
        {
            if (speaking.TryGetValue(speaker, out uint playingId))
            {
                // A short fade, as SasukeCast does, rather than a hard cut.
                AkSoundEngine.StopPlayingID(playingId, 150);
                speaking.Remove(speaker);
            }
        }
    }
}
