// Stand-in for Unity's TMPro.FontStyles: the members the mod calls, not the real library.
using System;

namespace TMPro
{
    [Flags]
    public enum FontStyles
    {
        Bold = 1,
    }
}
