// Stand-in for Unity's UnityEngine.TextureWrapMode: the members the mod calls, not the real library.

namespace UnityEngine
{
    public enum TextureWrapMode
    {
        Clamp = 1,
    }
}
