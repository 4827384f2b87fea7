// Stand-in for Unity's UnityEngine.RaycastHit: the members the mod calls, not the real library.

namespace UnityEngine
{
    public partial struct RaycastHit
    {
        public Collider collider { get; set; }
        public float distance { get; set; }
        public Vector3 normal { get; set; }
        public Vector3 point { get; set; }
    }
}
