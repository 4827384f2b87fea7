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

        // The arena the stand-in holds a fight in: a floor of this radius round where the rival comes
        // in; its world is flat, so the river's surface is that ground's height (anyone standing on
        // it is in the river), and the overhang past the floor's rim shelters a band this wide.
        public const float arenaRadius = 30f;
        public const float shelterWidth = 6f;

        // The rival the arena is held for; the fight ends with his death.
        private static CharacterBody fighting;

        static KizunaRivals()
        {
            GlobalEventManager.onCharacterDeathGlobal += report =>
            {
                if (report.victimBody && report.victimBody == fighting)
                {
                    KizunaArena.current = null;
                    fighting = null;
                }
            };
        }

        public static void Register(string id, bool flag, GameObject masterPrefab)
        {
            roster[id] = (flag, masterPrefab);
        }

        /// <summary>
        /// Spawns the registered rival on the monster team with his feet at the position, in an
        /// arena centred on the ground there (KizunaArena.current until he dies); his body starts in its own
        /// initial state (his entrance). Returns his body, or null for an unknown id.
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
            fighting = master ? master.GetBody() : null;
            if (fighting)
            {
                Vector3 center = Kizuna.Ground(position, 4f, 8f);
                KizunaArena.current = new KizunaArena
                {
                    center = center,
                    radius = arenaRadius,
                    riverY = center.y,
                    sheltered = spot =>
                    {
                        Vector3 flat = spot - center;
                        flat.y = 0f;
                        return flat.magnitude > arenaRadius && flat.magnitude <= arenaRadius + shelterWidth;
                    }
                };
            }
            return fighting;
        }
    }
}
