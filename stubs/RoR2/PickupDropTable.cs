// Stand-in for the game (RoR2)'s RoR2.PickupDropTable: the members the mod calls, not the real library.
using UnityEngine;
using RoR2;

namespace RoR2
{
    public partial class PickupDropTable : global::UnityEngine.ScriptableObject
    {
    }
}
