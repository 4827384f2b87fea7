// Stand-in for the game (RoR2)'s RoR2.UI.HUD: the members the mod calls, not the real library.
using UnityEngine;

namespace RoR2.UI
{
    // The game's HUD. Inert: no HUD is made here; the fields are stored only.
    public partial class HUD : MonoBehaviour
    {
        public GameObject mainContainer;
        public SkillIcon[] skillIcons;
        public GameObject targetBodyObject { get; set; }
    }
}
