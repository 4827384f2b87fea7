// Stand-in for the game (RoR2)'s RoR2.TeamManager: the members the mod calls, not the real library.
using System.Collections.Generic;
using RoR2;

namespace RoR2
{
    /// <summary>
    /// The teams: who is whose enemy, and each team's experience. Money given to a team is shared
    /// out equally among its players' masters (CharacterMaster.money).
    /// </summary>
    public partial class TeamManager
    {
        public static TeamManager instance = new TeamManager();

        private readonly Dictionary<TeamIndex, ulong> experience = new Dictionary<TeamIndex, ulong>();

        // Different teams are enemies, and a body of no team is everyone's enemy.
        public static bool IsTeamEnemy(TeamIndex a, TeamIndex b) => a != b || a == TeamIndex.None;

        internal void GiveTeamMoney(TeamIndex teamIndex, uint money)
        {
            List<CharacterMaster> players = new List<CharacterMaster>();
            foreach (PlayerCharacterMasterController player in PlayerCharacterMasterController.instances)
            {
                if (player.master && player.master.teamIndex == teamIndex) players.Add(player.master);
            }
            foreach (CharacterMaster master in players) master.money += money / (uint)players.Count;
        }

        internal void GiveTeamExperience(TeamIndex teamIndex, ulong amount)
        {
            experience[teamIndex] = GetTeamExperience(teamIndex) + amount;
        }

        public ulong GetTeamExperience(TeamIndex teamIndex) => experience.TryGetValue(teamIndex, out ulong amount) ? amount : 0;
    }
}
