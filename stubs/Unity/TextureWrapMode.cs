// Stand-in for Unity's UnityEngine.TextureWrapMode: the members the mod calls, not the real library.

namespace UnityEngine
{
    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1,
    }
}
