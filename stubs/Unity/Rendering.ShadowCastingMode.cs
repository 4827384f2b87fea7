// Stand-in for Unity's UnityEngine.Rendering.ShadowCastingMode: the members the mod calls, not the real library.

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off = 0,
        On = 1,
    }
}
