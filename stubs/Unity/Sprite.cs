// Stand-in for Unity's UnityEngine.Sprite: the members the mod calls, not the real library.

namespace UnityEngine
{
    // A picture's place in a texture; stored only.
    public partial class Sprite : Object
    {
        internal Sprite()
        {
        }

        private Texture2D texture;
        private Rect rect;
        private Vector2 pivot;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect, pivot = pivot };
    }
}
