// Stand-in for the game (RoR2)'s RoR2.Audio.NetworkSoundEventCatalog: the network sound events by index, not the real library.
using System.Collections.Generic;

namespace RoR2.Audio
{
    // Filled when the content packs load.
    internal static class NetworkSoundEventCatalog
    {
        private static readonly List<NetworkSoundEventDef> defs = new List<NetworkSoundEventDef>();

        internal static void Add(NetworkSoundEventDef def)
        {
            if (!def || defs.Contains(def)) return;
            def.index = (NetworkSoundEventIndex)defs.Count;
            defs.Add(def);
        }

        internal static string GetEventNameFromNetworkIndex(NetworkSoundEventIndex index)
        {
            int i = (int)index;
            return i >= 0 && i < defs.Count ? defs[i].eventName : null;
        }
    }
}
