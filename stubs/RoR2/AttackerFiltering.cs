// Stand-in for the game (RoR2)'s RoR2.AttackerFiltering: the members the mod calls, not the real library.
using RoR2;

namespace RoR2
{
    // Whether a blast may strike its own attacker: never here, the only choice the mod makes.
    public enum AttackerFiltering
    {
        NeverHitSelf,
    }
}
