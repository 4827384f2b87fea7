// Stand-in for Wwise's AkSoundEngine bank loading: the members StormVoice calls, not the real library.
// missingBanks only the tests fill, to play an install without a bank.
using System.Collections.Generic;

public partial class AkSoundEngine
{
    public static AKRESULT AddBasePath(string in_pszBasePath) => AKRESULT.AK_Success;

    /// <summary>
    /// Bank files the host leaves out of the install: loading one fails as a missing file does.
    /// </summary>
    public static readonly List<string> missingBanks = new List<string>();

    /// <summary>
    /// The mod's banks are not in the repo; each loads as a blank placeholder bank.
    /// </summary>
    public static AKRESULT LoadBank(string in_pszString, out uint out_bankID)
    {
        if (missingBanks.Contains(in_pszString))
        {
            out_bankID = 0;
            return AKRESULT.AK_FileNotFound;
        }
        out_bankID = (uint)in_pszString.GetHashCode();
        return AKRESULT.AK_Success;
    }
}
