// Stand-in for the game (RoR2)'s RoR2.MinionOwnership: the members the mod calls, not the real library.
using UnityEngine;
using RoR2;

namespace RoR2
{
    public partial class MinionOwnership : global::UnityEngine.MonoBehaviour
    {
        public CharacterMaster ownerMaster { get; set; }
    }
}
