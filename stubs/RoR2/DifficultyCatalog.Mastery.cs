// Stand-in for the game (RoR2)'s RoR2.DifficultyCatalog: the difficulties' coefficients, not the real library.

namespace RoR2
{
    public static partial class DifficultyCatalog
    {
        /// <summary>
        /// Drizzle 1, Rainstorm 2, Monsoon 3, as in the game.
        /// </summary>
        public static DifficultyDef GetDifficultyDef(DifficultyIndex difficultyIndex)
        {
            if (difficultyIndex == DifficultyIndex.Invalid)
            {
                return null;
            }
            return new DifficultyDef { scalingValue = 1 + (int)difficultyIndex };
        }
    }
}
