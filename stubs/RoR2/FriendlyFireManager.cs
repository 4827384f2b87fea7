// Stand-in for the game (RoR2)'s RoR2.FriendlyFireManager: the members the mod calls, not the real library.
using RoR2;

namespace RoR2
{
    public partial class FriendlyFireManager
    {
        // Friendly fire is off: a hit goes through only onto an enemy of the attacker's team.
        public static bool ShouldDirectHitProceed(HealthComponent victim, TeamIndex attackerTeamIndex)
        {
            return TeamManager.IsTeamEnemy(TeamComponent.GetObjectTeam(victim.gameObject), attackerTeamIndex);
        }
    }
}
