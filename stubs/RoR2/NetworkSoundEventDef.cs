// Stand-in for the game (RoR2)'s RoR2.NetworkSoundEventDef: a Wwise event the server plays on every peer, not the real library.
using RoR2.Audio;
using UnityEngine;

namespace RoR2
{
    public class NetworkSoundEventDef : ScriptableObject
    {
        public string eventName;

        // Set when the catalogs are built.
        public NetworkSoundEventIndex index { get; set; } = NetworkSoundEventIndex.Invalid;
    }
}
