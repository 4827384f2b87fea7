// Stand-in for Unity's UnityEngine.UI.LayoutElement: the members the mod calls, not the real library.

namespace UnityEngine.UI
{
    public partial class LayoutElement : MonoBehaviour
    {
        public bool ignoreLayout { get; set; }
    }
}
