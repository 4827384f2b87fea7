// Stand-in for Unity's UnityEngine.MeshFilter: the members the mod calls, not the real library.

namespace UnityEngine
{
    public partial class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }
}
