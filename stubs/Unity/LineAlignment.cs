// Stand-in for Unity's UnityEngine.LineAlignment: the members the mod calls, not the real library.

namespace UnityEngine
{
    public enum LineAlignment
    {
        View = 0,
    }
}
