// Stand-in for Unity's UnityEngine.Renderer: the members the mod calls, not the real library.

namespace UnityEngine
{
    /// <summary>
    /// Stores its materials and settings; nothing is drawn. materials are the shared ones
    /// (no per-renderer copies). bounds is the world box of the renderer's mesh (a MeshFilter's,
    /// or a skinned renderer's), or a point at the object's position without one.
    /// </summary>
    public partial class Renderer : Component
    {
        MaterialPropertyBlock propertyBlock;

        public bool enabled { get; set; } = true;

        public bool receiveShadows { get; set; } = true;

        public Rendering.ShadowCastingMode shadowCastingMode { get; set; } = Rendering.ShadowCastingMode.On;

        public Material[] sharedMaterials { get; set; } = new Material[0];

        public Material sharedMaterial
        {
            get => sharedMaterials.Length > 0 ? sharedMaterials[0] : null;
            set => sharedMaterials = new[] { value };
        }

        public Material[] materials
        {
            get => sharedMaterials;
            set => sharedMaterials = value ?? new Material[0];
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties) => propertyBlock = properties;

        internal virtual Mesh RenderedMesh => GetComponent<MeshFilter>()?.sharedMesh;

        public Bounds bounds
        {
            get
            {
                Mesh mesh = RenderedMesh;
                if (!mesh) return new Bounds(transform.position, Vector3.zero);
                Bounds local = mesh.bounds;
                Matrix4x4 m = transform.localToWorldMatrix;
                var world = new Bounds(m.MultiplyPoint3x4(local.center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                {
                    Vector3 e = local.extents;
                    var corner = new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z);
                    world.Encapsulate(m.MultiplyPoint3x4(local.center + corner));
                }
                return world;
            }
        }
    }
}
