// Stand-in for Wwise's AkSoundEngine: the members the mod calls, not the real library.
// stoppedPlayingIds only the tests read, to see which sound a stop cut short.
using System.Collections.Generic;

/// <summary>
/// No sound is played. The playing ids stopped are recorded, in order.
/// </summary>
public partial class AkSoundEngine
{
    public static readonly List<uint> stoppedPlayingIds = new List<uint>();

    public static AKRESULT StopPlayingID(uint in_playingID, int in_uTransitionDuration)
    {
        stoppedPlayingIds.Add(in_playingID);
        return AKRESULT.AK_Success;
    }
}
