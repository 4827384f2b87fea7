// Stand-in for Unity's UnityEngine.Rendering.CullMode: the members the mod calls, not the real library.

namespace UnityEngine.Rendering
{
    public enum CullMode
    {
        Off = 0,
        Back = 2,
    }
}
