// Stand-in for the game (RoR2)'s RoR2.BuffIndex: the members the mod calls, not the real library.

namespace RoR2
{
    // A buff's place in BuffCatalog; None for a buff not in the catalog.
    public enum BuffIndex
    {
        None = -1,
    }
}
