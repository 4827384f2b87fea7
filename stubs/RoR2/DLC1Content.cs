// Stand-in for the game (RoR2)'s RoR2.DLC1Content: the members the mod calls, not the real library.
using RoR2;

namespace RoR2
{
    public partial class DLC1Content
    {
        public partial class Buffs
        {
            public static BuffDef StrongerBurn;
        }
    }
}
