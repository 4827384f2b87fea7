// Stand-in for Unity's UnityEngine.UI.Image: the members the mod calls, not the real library.

namespace UnityEngine.UI
{
    public partial class Image : Graphic
    {
        public bool preserveAspect { get; set; }

        public Sprite sprite { get; set; }
    }
}
