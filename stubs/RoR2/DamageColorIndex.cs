// Stand-in for the game (RoR2)'s RoR2.DamageColorIndex: the members the mod calls, not the real library.
using RoR2;

namespace RoR2
{
    public enum DamageColorIndex
    {
        Default,
        Bleed,
        Fragile,
        Item,
    }
}
