// Stand-in for Unity's UnityEngine.LightShadows: the members the mod calls, not the real library.

namespace UnityEngine
{
    public enum LightShadows
    {
        None = 0,
    }
}
