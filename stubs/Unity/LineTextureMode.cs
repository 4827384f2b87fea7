// Stand-in for Unity's UnityEngine.LineTextureMode: the members the mod calls, not the real library.

namespace UnityEngine
{
    public enum LineTextureMode
    {
        Stretch = 0,
    }
}
