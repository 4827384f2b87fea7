// Stand-in for Unity's UnityEngine.Space: the members the mod calls, not the real library.

namespace UnityEngine
{
    public enum Space
    {
        Self = 1,
    }
}
