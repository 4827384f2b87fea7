// Stand-in for Unity's UnityEngine.MeshRenderer: the members the mod calls, not the real library.

namespace UnityEngine
{
    public partial class MeshRenderer : Renderer
    {
    }
}
