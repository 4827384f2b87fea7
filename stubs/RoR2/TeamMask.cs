// Stand-in for the game (RoR2)'s RoR2.TeamMask: the members the mod calls, not the real library.
using RoR2;

namespace RoR2
{
    // A set of teams, a bit per team.
    public partial struct TeamMask
    {
        private int bits;

        internal static TeamMask all => new TeamMask { bits = (1 << (int)TeamIndex.Neutral) | (1 << (int)TeamIndex.Player) | (1 << (int)TeamIndex.Monster) };

        // Every team but the given one.
        public static TeamMask GetEnemyTeams(TeamIndex teamIndex)
        {
            TeamMask mask = all;
            mask.RemoveTeam(teamIndex);
            return mask;
        }

        internal static TeamMask allButNeutral
        {
            get
            {
                TeamMask mask = all;
                mask.RemoveTeam(TeamIndex.Neutral);
                return mask;
            }
        }

        internal void RemoveTeam(TeamIndex teamIndex)
        {
            if (teamIndex >= 0) bits &= ~(1 << (int)teamIndex);
        }

        internal bool HasTeam(TeamIndex teamIndex) => teamIndex >= 0 && (bits & (1 << (int)teamIndex)) != 0;
    }
}
