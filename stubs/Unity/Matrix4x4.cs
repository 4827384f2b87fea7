// Stand-in for Unity's UnityEngine.Matrix4x4: the members the mod calls, not the real library.

namespace UnityEngine
{
    // The mod only builds matrices from position, rotation and scale (TRS) and their products, so a
    // matrix here is such a map: where it sends the three axes, and where it sends the origin.
    public partial struct Matrix4x4
    {
        private Vector3 x, y, z, origin;

        // Scale, then rotation, then translation.
        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s) => new Matrix4x4
        {
            x = q * new Vector3(s.x, 0f, 0f),
            y = q * new Vector3(0f, s.y, 0f),
            z = q * new Vector3(0f, 0f, s.z),
            origin = pos
        };

        public Vector3 MultiplyPoint3x4(Vector3 p) => MultiplyVector(p) + origin;

        public Vector3 MultiplyVector(Vector3 v) => x * v.x + y * v.y + z * v.z;

        // The map undone: each axis of the result is the cross product of the other two original
        // axes over the volume they span; all zero when the map flattens space.
        internal Matrix4x4 inverse
        {
            get
            {
                Vector3 a = Vector3.Cross(y, z), b = Vector3.Cross(z, x), c = Vector3.Cross(x, y);
                float volume = Vector3.Dot(x, a);
                if (volume == 0f) return default;
                Matrix4x4 undo = new Matrix4x4
                {
                    x = new Vector3(a.x, b.x, c.x) / volume,
                    y = new Vector3(a.y, b.y, c.y) / volume,
                    z = new Vector3(a.z, b.z, c.z) / volume
                };
                undo.origin = -undo.MultiplyVector(origin);
                return undo;
            }
        }

        // b first, then a.
        public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b) => new Matrix4x4
        {
            x = a.MultiplyVector(b.x),
            y = a.MultiplyVector(b.y),
            z = a.MultiplyVector(b.z),
            origin = a.MultiplyPoint3x4(b.origin)
        };
    }
}
