// Stand-in for the game (RoR2)'s RoR2.TeamIndex: the members the mod calls, not the real library.
using RoR2;

namespace RoR2
{
    // With the game's values.
    public enum TeamIndex
    {
        None = -1,
        Neutral = 0,
        Player = 1,
        Monster = 2,
    }
}
