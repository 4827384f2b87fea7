// Stand-in for Unity's UnityEngine.UI.Graphic: the members the mod calls, not the real library.

namespace UnityEngine.UI
{
    // Stored look; nothing is drawn. A graphic lives on a RectTransform, as in Unity.
    public partial class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;

        public bool raycastTarget { get; set; } = true;

        public RectTransform rectTransform => transform as RectTransform ?? (RectTransform)gameObject.AddComponent(typeof(RectTransform));
    }
}
