// Stand-in for Unity's TMPro.TMP_Text: the members the mod calls, not the real library.
using UnityEngine.UI;

namespace TMPro
{
    // Stored text and settings; nothing is drawn.
    public partial class TMP_Text : Graphic
    {
        public TextAlignmentOptions alignment { get; set; }
        public bool enableWordWrapping { get; set; } = true;
        public TMP_FontAsset font { get; set; }
        public float fontSize { get; set; } = 36f;
        public FontStyles fontStyle { get; set; }
        public string text { get; set; } = "";
    }
}
