// Stand-in for Unity's UnityEngine.LightType: the members the mod calls, not the real library.

namespace UnityEngine
{
    public enum LightType
    {
        Spot = 0,
        Directional = 1,
        Point = 2,
    }
}
