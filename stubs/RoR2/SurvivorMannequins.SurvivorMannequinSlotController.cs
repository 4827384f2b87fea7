// Stand-in for the game (RoR2)'s RoR2.SurvivorMannequins.SurvivorMannequinSlotController: the members the mod calls, not the real library.
using UnityEngine;
using RoR2;

namespace RoR2.SurvivorMannequins
{
    public partial class SurvivorMannequinSlotController : global::UnityEngine.MonoBehaviour
    {
        public NetworkUser networkUser { get; set; }
    }
}
