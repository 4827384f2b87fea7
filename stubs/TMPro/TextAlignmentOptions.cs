// Stand-in for Unity's TMPro.TextAlignmentOptions: the members the mod calls, not the real library.

namespace TMPro
{
    public enum TextAlignmentOptions
    {
        MidlineLeft = 4097,
    }
}
