// Stand-in for the game (RoR2)'s RoR2.Audio.NetworkSoundEventIndex: the members the mod calls, not the real library.
using RoR2.Audio;

namespace RoR2.Audio
{
    public enum NetworkSoundEventIndex
    {
        Invalid = -1,
    }
}
