// Stand-in for the game (RoR2)'s RoR2.DamageSource: the members the mod calls, not the real library.
using System;
using RoR2;

namespace RoR2
{
    // The skill slot a hit came from, with the game's values (NoneSpecified is no bit at all).
    [global::System.Flags] public enum DamageSource
    {
        NoneSpecified = 0,
        Primary = 1,
        Secondary = 2,
        Utility = 4,
        Special = 8,
    }
}
