// Stand-in for Unity's UnityEngine.Rect: the members the mod calls, not the real library.

namespace UnityEngine
{
    public partial struct Rect
    {
        private float x;
        private float y;
        private float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        internal float xMin => x;
        internal float yMin => y;
        internal float xMax => x + width;
        internal float yMax => y + height;
    }
}
