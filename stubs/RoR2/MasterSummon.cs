// Stand-in for the game (RoR2)'s RoR2.MasterSummon: the members the mod calls, not the real library.
using UnityEngine;

namespace RoR2
{
    /// <summary>
    /// Perform puts a new master of masterPrefab in the world and spawns its body at position: on
    /// teamIndexOverride's team, else the summoner's, else the master's own, and owned by the
    /// summoner's master when there is a summoner.
    /// </summary>
    public partial class MasterSummon
    {
        public GameObject masterPrefab;
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        public GameObject summonerBodyObject;
        public TeamIndex? teamIndexOverride;
        public bool ignoreTeamMemberLimit;
        public bool useAmbientLevel;

        public CharacterMaster Perform()
        {
            if (!masterPrefab) return null;
            GameObject masterObject = Object.Instantiate(masterPrefab, position, rotation);
            CharacterMaster master = masterObject.GetComponent<CharacterMaster>();
            if (!master) return null;

            CharacterBody summoner = summonerBodyObject ? summonerBodyObject.GetComponent<CharacterBody>() : null;
            if (teamIndexOverride.HasValue) master.teamIndex = teamIndexOverride.Value;
            else if (summonerBodyObject) master.teamIndex = TeamComponent.GetObjectTeam(summonerBodyObject);
            MinionOwnership ownership = master.minionOwnership;
            if (ownership && summoner && summoner.master) ownership.ownerMaster = summoner.master;

            master.SpawnBody(position, rotation);
            return master;
        }
    }
}
