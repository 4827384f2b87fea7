// Stand-in for Unity's UnityEngine.Texture2D: the members the mod calls, not the real library.

namespace UnityEngine
{
    // Stores its pixels; nothing is uploaded anywhere.
    public partial class Texture2D : Texture
    {
        Color[] pixels;

        internal Texture2D()
        {
            pixels = new Color[0];
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            pixels = new Color[width * height];
        }

        public void SetPixels(Color[] colors) => pixels = (Color[])colors.Clone();

        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false)
        {
        }
    }
}
