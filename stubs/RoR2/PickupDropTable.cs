// Stand-in for the game (RoR2)'s RoR2.PickupDropTable: the members the mod calls, not the real library.
using UnityEngine;
using RoR2;

namespace RoR2
{
    // A table that drops a pickup when rolled (DeathRewards rolls a boss's).
    public partial class PickupDropTable : global::UnityEngine.ScriptableObject
    {
        internal virtual Object GenerateDrop() => null;
    }
}
