// Stand-in for Wwise's AKRESULT: the members the mod calls, not the real library.

public enum AKRESULT
{
    AK_Success = 1,
    AK_FileNotFound = 66
}
