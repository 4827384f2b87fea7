// Stand-in for the game (RoR2)'s RoR2.RoR2Content: the members the mod calls, not the real library.
using RoR2;

namespace RoR2
{
    public partial class RoR2Content
    {
        public partial class Buffs
        {
            public static BuffDef HiddenInvincibility;
            public static BuffDef Immune;
            public static BuffDef OnFire;
        }
    }
}
