// Stand-in for the KizunaMod framework's KizunaBossCinematic: a rival's camera moments, recorded, not the real framework.
// playing only the tests read, to see which moment runs.
using System.Collections.Generic;
using RoR2;
using UnityEngine;

namespace KizunaMod
{
    /// <summary>The camera and letterbox moments of a rival fight. Visual: the ones playing are recorded.</summary>
    public static partial class KizunaBossCinematic
    {
        public enum Kind
        {
            Arrival,
            Awaken
        }

        public static readonly Dictionary<CharacterBody, (Kind kind, float until)> playing =
            new Dictionary<CharacterBody, (Kind, float)>();

        public static void Play(CharacterBody body, Kind kind, float duration)
        {
            if (body)
            {
                playing[body] = (kind, Time.time + duration);
            }
        }

        /// <summary>Ends the body's cinematic; nothing happens when none is playing.</summary>
        public static void Stop(CharacterBody body)
        {
            if (body)
            {
                playing.Remove(body);
            }
        }
    }
}
