// Stand-in for the game (RoR2)'s RoR2.UI.InputBindingDisplayController: the members the mod calls, not the real library.
using UnityEngine;

namespace RoR2.UI
{
    // Shows a key binding on the HUD. Inert.
    public partial class InputBindingDisplayController : MonoBehaviour
    {
    }
}
