// Stand-in for the game (RoR2)'s RoR2.DamageType: the members the mod calls, not the real library.
using System;
using RoR2;

namespace RoR2
{
    [global::System.Flags] public enum DamageType
    {
        Generic = 0,
        BypassArmor = 1,
        BypassBlock = 2,
        // Bit 26, the game's own.
        DoT = 1 << 26,
        FallDamage = 8,
        Freeze2s = 16,
        IgniteOnHit = 64,
        Silent = 128,
        Stun1s = 256,
    }
}
