// Stand-in for Unity's UnityEngine.LightType: the members the mod calls, not the real library.

namespace UnityEngine
{
    public enum LightType
    {
        Point = 2,
    }
}
