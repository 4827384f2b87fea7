// Stand-in for the game (RoR2)'s RoR2.UI.TooltipProvider: the members the mod calls, not the real library.
using UnityEngine;

namespace RoR2.UI
{
    // A HUD tooltip. Inert: the fields are stored only.
    public partial class TooltipProvider : MonoBehaviour
    {
        public string bodyToken;
        public string overrideBodyText;
        public Color titleColor;
        public string titleToken;
    }
}
