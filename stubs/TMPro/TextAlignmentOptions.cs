// Stand-in for Unity's TMPro.TextAlignmentOptions: the members the mod calls, not the real library.

namespace TMPro
{
    public enum TextAlignmentOptions
    {
        TopLeft = 257,
        MidlineLeft = 4097,
    }
}
