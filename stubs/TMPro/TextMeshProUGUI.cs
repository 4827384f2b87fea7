// Stand-in for Unity's TMPro.TextMeshProUGUI: the members the mod calls, not the real library.

namespace TMPro
{
    public partial class TextMeshProUGUI : TMP_Text
    {
    }
}
