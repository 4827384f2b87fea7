// Stand-in for the game (RoR2)'s RoR2.ExplicitPickupDropTable: the members the mod calls, not the real library.
using RoR2;
using UnityEngine;

namespace RoR2
{
    // Drops one of its entries, each as likely as its weight.
    public partial class ExplicitPickupDropTable : PickupDropTable
    {
        internal override Object GenerateDrop()
        {
            float total = 0f;
            foreach (PickupDefEntry entry in pickupEntries) total += entry.pickupWeight;
            float roll = Random.Range(0f, total);
            foreach (PickupDefEntry entry in pickupEntries)
            {
                roll -= entry.pickupWeight;
                if (roll < 0f) return entry.pickupDef;
            }
            return pickupEntries.Length > 0 ? pickupEntries[pickupEntries.Length - 1].pickupDef : null;
        }
    }
}
