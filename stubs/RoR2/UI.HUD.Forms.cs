// Stand-in for the game (RoR2)'s RoR2.UI.HUD: its Awake, which runs the On.RoR2.UI.HUD.Awake hooks, not the real library.
using UnityEngine;

namespace RoR2.UI
{
    public partial class HUD
    {
        // The game's own Awake does nothing here; the hooks around it run as MonoMod chains them.
        private void Awake()
        {
            global::On.RoR2.UI.HUD.RunAwake(this, self => { });
        }
    }
}
