// Stand-in for the game (RoR2)'s RoR2.RuleBook: only the run's difficulty, not the real library.

namespace RoR2
{
    public partial class RuleBook
    {
        /// <summary>
        /// Stand-in storage for the difficulty the run was started on.
        /// </summary>
        internal DifficultyIndex difficulty = DifficultyIndex.Normal;

        public DifficultyIndex FindDifficulty() => difficulty;
    }
}
