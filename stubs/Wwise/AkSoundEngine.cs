// Stand-in for Wwise's AkSoundEngine: the members the mod calls, not the real library.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// No sound is played. What is asked of the sound engine is recorded, in order, for the host
/// to read: the events posted, the playing ids stopped, the banks loaded.
/// </summary>
public partial class AkSoundEngine
{
    public static readonly List<string> postedEvents = new List<string>();
    public static readonly List<uint> stoppedPlayingIds = new List<uint>();
    public static readonly List<string> loadedBanks = new List<string>();

    // The playing id is the event's place in postedEvents, counted from 1.
    public static uint PostEvent(string in_pszEventName, GameObject in_gameObjectID)
    {
        postedEvents.Add(in_pszEventName);
        return (uint)postedEvents.Count;
    }

    public static AKRESULT StopPlayingID(uint in_playingID, int in_uTransitionDuration)
    {
        stoppedPlayingIds.Add(in_playingID);
        return AKRESULT.AK_Success;
    }
}
