// Stand-in for the game (RoR2)'s RoR2.UI.SkillIcon: the members the mod calls, not the real library.
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace RoR2.UI
{
    // A skill slot on the HUD. Inert: the fields are stored only.
    public partial class SkillIcon : MonoBehaviour
    {
        public RawImage cooldownRemapPanel;
        public TextMeshProUGUI cooldownText;
        public GameObject flashPanelObject;
        public Image iconImage;
        public GameObject isReadyPanelObject;
        public TextMeshProUGUI stockText;
        public GenericSkill targetSkill;
        public TooltipProvider tooltipProvider;
    }
}
