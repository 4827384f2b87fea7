// Stand-in for the game (RoR2)'s RoR2.DifficultyDef: a difficulty's scaling coefficient, not the real library.

namespace RoR2
{
    public partial class DifficultyDef
    {
        public float scalingValue;
    }
}
