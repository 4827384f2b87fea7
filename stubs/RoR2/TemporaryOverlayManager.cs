// Stand-in for the game (RoR2)'s RoR2.TemporaryOverlayManager: the members the mod calls, not the real library.
using UnityEngine;
using RoR2;

namespace RoR2
{
    public partial class TemporaryOverlayManager
    {
        public static TemporaryOverlayInstance AddOverlay(GameObject instance)
        {
            return new TemporaryOverlayInstance { gameObject = instance };
        }
    }
}
