// Stand-in for Unity's UnityEngine.Space: the members the mod calls, not the real library.

namespace UnityEngine
{
    public enum Space
    {
        World = 0,
        Self = 1,
    }
}
