// Stand-in for the KizunaMod framework's KizunaRivals: the roster of rival bosses, not the real framework.
using System.Collections.Generic;
using RoR2;
using UnityEngine;

namespace KizunaMod
{
    /// <summary>The rivals character mods register, and bringing one into the fight.</summary>
    public static partial class KizunaRivals
    {
        // By id: the flag given at registration (its meaning isn't known from the callers) and the master to spawn.
        public static readonly Dictionary<string, (bool flag, GameObject masterPrefab)> roster =
            new Dictionary<string, (bool, GameObject)>();

        public static void Register(string id, bool flag, GameObject masterPrefab)
        {
            roster[id] = (flag, masterPrefab);
        }

        /// <summary>
        /// Spawns the registered rival on the monster team with his feet at the position; his body
        /// starts in its own initial state (his entrance). Returns his body, or null for an
        /// unknown id.
        /// </summary>
        public static CharacterBody Spawn(string id, Vector3 position)
        {
            if (!roster.TryGetValue(id, out (bool flag, GameObject masterPrefab) rival) || !rival.masterPrefab)
            {
                return null;
            }
            CharacterMaster master = new MasterSummon
            {
                masterPrefab = rival.masterPrefab,
                position = position,
                rotation = Quaternion.identity,
                teamIndexOverride = TeamIndex.Monster,
                ignoreTeamMemberLimit = true,
                useAmbientLevel = true
            }.Perform();
            return master ? master.GetBody() : null;
        }
    }
}
