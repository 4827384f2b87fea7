// Stand-in for Unity's UnityEngine.Rendering.BlendMode: the members the mod calls, not the real library.

namespace UnityEngine.Rendering
{
    public enum BlendMode
    {
        One = 1,
        SrcAlpha = 5,
        OneMinusSrcAlpha = 10,
    }
}
