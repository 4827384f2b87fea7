// Stand-in for the game (RoR2)'s RoR2.Wave: the members the mod calls, not the real library.
using RoR2;

namespace RoR2
{
    public partial class Wave
    {
        public Wave() { }
        public float amplitude;
        public float cycleOffset;
        public float frequency;
    }
}
