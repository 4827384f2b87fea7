// Stand-in for Unity's UnityEngine.Ray: the members the mod calls, not the real library.

namespace UnityEngine
{
    public partial struct Ray
    {
        Vector3 directionValue;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            directionValue = direction.normalized;
        }

        public Vector3 origin { get; set; }

        // Kept normalized, as Unity's.
        public Vector3 direction
        {
            get => directionValue;
            set => directionValue = value.normalized;
        }

        public Vector3 GetPoint(float distance) => origin + directionValue * distance;
    }
}
