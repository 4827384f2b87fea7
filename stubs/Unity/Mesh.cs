// Stand-in for Unity's UnityEngine.Mesh: the members the mod calls, not the real library.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Mesh data as plain arrays (each read is a copy, as Unity's), with triangles per sub-mesh.
    /// RecalculateBounds and RecalculateNormals compute from the vertices and triangles.
    /// </summary>
    public partial class Mesh : Object
    {
        Vector3[] verticesValue = new Vector3[0];
        Vector3[] normalsValue = new Vector3[0];
        Vector2[] uvValue = new Vector2[0];
        Color[] colorsValue = new Color[0];
        BoneWeight[] boneWeightsValue = new BoneWeight[0];
        List<int[]> subMeshes = new List<int[]> { new int[0] };

        public Mesh()
        {
        }

        public Vector3[] vertices
        {
            get => (Vector3[])verticesValue.Clone();
            set => verticesValue = (Vector3[])(value ?? new Vector3[0]).Clone();
        }

        public Vector3[] normals
        {
            get => (Vector3[])normalsValue.Clone();
            set => normalsValue = (Vector3[])(value ?? new Vector3[0]).Clone();
        }

        public Vector2[] uv
        {
            get => (Vector2[])uvValue.Clone();
            set => uvValue = (Vector2[])(value ?? new Vector2[0]).Clone();
        }

        public Color[] colors
        {
            get => (Color[])colorsValue.Clone();
            set => colorsValue = (Color[])(value ?? new Color[0]).Clone();
        }

        public BoneWeight[] boneWeights
        {
            get => (BoneWeight[])boneWeightsValue.Clone();
            set => boneWeightsValue = (BoneWeight[])(value ?? new BoneWeight[0]).Clone();
        }

        public int vertexCount => verticesValue.Length;

        public Bounds bounds { get; set; }

        public int subMeshCount
        {
            get => subMeshes.Count;
            set
            {
                while (subMeshes.Count < value) subMeshes.Add(new int[0]);
                if (value >= 0 && subMeshes.Count > value) subMeshes.RemoveRange(value, subMeshes.Count - value);
            }
        }

        // All sub-meshes' triangles together; setting makes them one sub-mesh.
        public int[] triangles
        {
            get => subMeshes.SelectMany(t => t).ToArray();
            set
            {
                // There are no checks here. Unity rejects, with a logged error, an index count
                // that is not a multiple of 3 or indices past the vertices. Unity also recomputes
                // bounds on assignment, which this stub leaves to RecalculateBounds.
                subMeshes = new List<int[]> { (int[])(value ?? new int[0]).Clone() };
            }
        }

        public int[] GetTriangles(int submesh) => (int[])subMeshes[submesh].Clone();

        public void SetTriangles(int[] triangles, int submesh)
        {
            // This adds sub-meshes as needed. Unity's SetTriangles logs an error for a submesh
            // index at or past subMeshCount, which must be raised first.
            if (submesh >= subMeshes.Count) subMeshCount = submesh + 1;
            subMeshes[submesh] = (int[])triangles.Clone();
        }

        public void SetTriangles(List<int> triangles, int submesh) => SetTriangles(triangles.ToArray(), submesh);

        public void SetVertices(List<Vector3> inVertices) => verticesValue = inVertices.ToArray();

        public void MarkDynamic()
        {
        }

        internal void Clear()
        {
            verticesValue = new Vector3[0];
            normalsValue = new Vector3[0];
            uvValue = new Vector2[0];
            colorsValue = new Color[0];
            boneWeightsValue = new BoneWeight[0];
            subMeshes = new List<int[]> { new int[0] };
            bounds = default;
        }

        public void RecalculateBounds()
        {
            if (verticesValue.Length == 0)
            {
                bounds = default;
                return;
            }
            var b = new Bounds(verticesValue[0], Vector3.zero);
            foreach (Vector3 v in verticesValue) b.Encapsulate(v);
            bounds = b;
        }

        // Each vertex gets the area-weighted mean of the normals of its triangles.
        public void RecalculateNormals()
        {
            var sum = new Vector3[verticesValue.Length];
            foreach (int[] tris in subMeshes)
            {
                for (int i = 0; i + 2 < tris.Length; i += 3)
                {
                    int a = tris[i], b = tris[i + 1], c = tris[i + 2];
                    if (a >= sum.Length || b >= sum.Length || c >= sum.Length) continue;
                    Vector3 n = Vector3.Cross(verticesValue[b] - verticesValue[a], verticesValue[c] - verticesValue[a]);
                    sum[a] += n;
                    sum[b] += n;
                    sum[c] += n;
                }
            }
            for (int i = 0; i < sum.Length; i++) sum[i] = sum[i].normalized;
            normalsValue = sum;
        }
    }
}
