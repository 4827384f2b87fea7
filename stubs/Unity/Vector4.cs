// Stand-in for Unity's UnityEngine.Vector4: the members the mod calls, not the real library.

namespace UnityEngine
{
    // The mod only builds one to hand to a material (Material.SetVector), which keeps it.
    public partial struct Vector4
    {
        private readonly float x, y, z, w;

        public Vector4(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }
    }
}
