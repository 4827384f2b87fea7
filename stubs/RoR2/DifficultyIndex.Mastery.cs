// Stand-in for the game (RoR2)'s RoR2.DifficultyIndex: Drizzle, Rainstorm and Monsoon, not the real library.

namespace RoR2
{
    public enum DifficultyIndex
    {
        Invalid = -1,
        Easy,
        Normal,
        Hard
    }
}
