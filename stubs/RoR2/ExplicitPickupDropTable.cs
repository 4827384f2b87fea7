// Stand-in for the game (RoR2)'s RoR2.ExplicitPickupDropTable: the members the mod calls, not the real library.
using RoR2;

namespace RoR2
{
    public partial class ExplicitPickupDropTable : PickupDropTable
    {
    }
}
