// Stand-in for Unity's UnityEngine.QueryTriggerInteraction: the members the mod calls, not the real library.

namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        UseGlobal = 0,
        Ignore = 1,
        Collide = 2,
    }
}
