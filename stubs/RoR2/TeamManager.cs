// Stand-in for the game (RoR2)'s RoR2.TeamManager: the members the mod calls, not the real library.
using RoR2;

namespace RoR2
{
    public partial class TeamManager
    {
        // Different teams are enemies, and a body of no team is everyone's enemy.
        public static bool IsTeamEnemy(TeamIndex a, TeamIndex b) => a != b || a == TeamIndex.None;
    }
}
