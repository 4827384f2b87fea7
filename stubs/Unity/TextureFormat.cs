// Stand-in for Unity's UnityEngine.TextureFormat: the members the mod calls, not the real library.

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGBA32 = 4,
    }
}
