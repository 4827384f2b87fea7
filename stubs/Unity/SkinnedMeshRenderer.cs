// Stand-in for Unity's UnityEngine.SkinnedMeshRenderer: the members the mod calls, not the real library.

namespace UnityEngine
{
    // Nothing is skinned: BakeMesh copies the shared mesh as it is (its bind pose).
    public partial class SkinnedMeshRenderer : Renderer
    {
        public Transform[] bones { get; set; } = new Transform[0];

        public Mesh sharedMesh { get; set; }

        internal override Mesh RenderedMesh => sharedMesh;

        public void BakeMesh(Mesh mesh)
        {
            mesh.Clear();
            if (!sharedMesh) return;
            mesh.vertices = sharedMesh.vertices;
            mesh.normals = sharedMesh.normals;
            mesh.uv = sharedMesh.uv;
            mesh.colors = sharedMesh.colors;
            mesh.boneWeights = sharedMesh.boneWeights;
            mesh.subMeshCount = sharedMesh.subMeshCount;
            for (int i = 0; i < sharedMesh.subMeshCount; i++) mesh.SetTriangles(sharedMesh.GetTriangles(i), i);
            mesh.bounds = sharedMesh.bounds;
        }
    }
}
