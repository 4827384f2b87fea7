// Stand-in for Unity's UnityEngine.PrimitiveType: the members the mod calls, not the real library.

namespace UnityEngine
{
    public enum PrimitiveType
    {
        Sphere = 0,
    }
}
