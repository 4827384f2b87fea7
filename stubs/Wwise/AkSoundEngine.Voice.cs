// Stand-in for Wwise's AkSoundEngine bank loading: the members StormVoice calls, not the real library.

public partial class AkSoundEngine
{
    public static AKRESULT AddBasePath(string in_pszBasePath) => AKRESULT.AK_Success;

    /// <summary>
    /// The mod's banks are not in the repo; each loads as a blank placeholder bank.
    /// </summary>
    public static AKRESULT LoadBank(string in_pszString, out uint out_bankID)
    {
        loadedBanks.Add(in_pszString);
        out_bankID = (uint)in_pszString.GetHashCode();
        return AKRESULT.AK_Success;
    }
}
