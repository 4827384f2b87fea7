// Stand-in for Unity's UnityEngine.UI.RawImage: the members the mod calls, not the real library.

namespace UnityEngine.UI
{
    public partial class RawImage : Graphic
    {
    }
}
