// Stand-in for Unity's UnityEngine.Texture: the members the mod calls, not the real library.

namespace UnityEngine
{
    public partial class Texture : Object
    {
        internal Texture()
        {
        }

        public TextureWrapMode wrapMode { get; set; }
    }
}
