// Stand-in for the game (RoR2)'s RoR2.ExplicitPickupDropTable: the entries the mod's drop table holds, not the real library.
using System;

namespace RoR2
{
    public partial class ExplicitPickupDropTable
    {
        public PickupDefEntry[] pickupEntries = Array.Empty<PickupDefEntry>();

        [Serializable]
        public struct PickupDefEntry
        {
            public UnityEngine.Object pickupDef;
            public float pickupWeight;
        }
    }
}
