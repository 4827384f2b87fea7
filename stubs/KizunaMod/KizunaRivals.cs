// Stand-in for the KizunaMod framework's KizunaRivals: the roster of rival bosses, not the real framework.
// A fight is held in an arena: a solid floor 8 m above the flat ground, of the arena's radius,
// with the river's surface at the ground below its rim.
using System.Collections.Generic;
using RoR2;
using UnityEngine;

namespace KizunaMod
{
    /// <summary>The rivals character mods register, and bringing one into the fight.</summary>
    public static partial class KizunaRivals
    {
        // By id: the flag given at registration (its meaning isn't known from the callers) and the master to spawn.
        private static readonly Dictionary<string, (bool flag, GameObject masterPrefab)> roster =
            new Dictionary<string, (bool, GameObject)>();

        // The arena the stand-in holds a fight in: a floor of this radius, this high above the
        // ground round where the rival comes in; the river's surface is that ground's height, and
        // the overhang of the floor's rim shelters a band this wide below it, at river level.
        private const float arenaRadius = 30f;
        private const float floorHeight = 8f;
        private const float shelterWidth = 6f;

        // The rival the arena is held for, and its floor; the fight ends with his death.
        private static CharacterBody fighting;
        private static GameObject floor;

        static KizunaRivals()
        {
            GlobalEventManager.onCharacterDeathGlobal += report =>
            {
                if (report.victimBody && report.victimBody == fighting)
                {
                    End();
                }
            };
            // The floor goes with the stage, and the fight with it.
            Stage.onServerStageBegin += _ => End();
        }

        private static void End()
        {
            if (floor)
            {
                Object.DestroyImmediate(floor);
            }
            floor = null;
            KizunaArena.current = null;
            fighting = null;
        }

        public static void Register(string id, bool flag, GameObject masterPrefab)
        {
            roster[id] = (flag, masterPrefab);
        }

        /// <summary>
        /// Spawns the registered rival on the monster team in an arena (KizunaArena.current until he
        /// dies) raised over the ground at the position: on its floor, centred there, and brings the
        /// players' side onto the floor where they stood (or at its rim on their side); his body
        /// starts in its own initial state (his entrance). Returns his body, or null for an unknown id.
        /// </summary>
        public static CharacterBody Spawn(string id, Vector3 position)
        {
            if (!roster.TryGetValue(id, out (bool flag, GameObject masterPrefab) rival) || !rival.masterPrefab)
            {
                return null;
            }
            End();
            Vector3 river = Kizuna.Ground(position, 4f, 8f);
            Vector3 center = river + Vector3.up * floorHeight;
            CharacterMaster master = new MasterSummon
            {
                masterPrefab = rival.masterPrefab,
                position = center,
                rotation = Quaternion.identity,
                teamIndexOverride = TeamIndex.Monster,
                ignoreTeamMemberLimit = true,
                useAmbientLevel = true
            }.Perform();
            fighting = master ? master.GetBody() : null;
            if (fighting)
            {
                floor = RaiseFloor(center);
                KizunaArena.current = new KizunaArena
                {
                    center = center,
                    radius = arenaRadius,
                    riverY = river.y,
                    sheltered = spot =>
                    {
                        Vector3 flat = spot - center;
                        flat.y = 0f;
                        return flat.magnitude > arenaRadius && flat.magnitude <= arenaRadius + shelterWidth && spot.y < center.y;
                    }
                };
                foreach (CharacterBody body in CharacterBody.readOnlyInstancesList)
                {
                    if (body.teamComponent && body.teamComponent.teamIndex == TeamIndex.Player)
                    {
                        Vector3 flat = body.footPosition - center;
                        flat.y = 0f;
                        if (flat.magnitude > arenaRadius - 2f) flat = flat.normalized * (arenaRadius - 2f);
                        TeleportHelper.TeleportBody(body, center + flat);
                    }
                }
            }
            return fighting;
        }

        // The floor: a solid block of the stage (the world layer) from the ground up to the top
        // centre, a 16-sided disc round it (eight boxes turned 22.5° apart, its sides the radius out).
        private static GameObject RaiseFloor(Vector3 top)
        {
            GameObject block = new GameObject("KizunaArenaFloor");
            block.transform.SetParent(Stage.instance.transform, false);
            for (int i = 0; i < 8; i++)
            {
                GameObject part = new GameObject("Part");
                part.layer = LayerIndex.world.intVal;
                part.transform.SetParent(block.transform, false);
                part.transform.SetPositionAndRotation(top + Vector3.down * (floorHeight * 0.5f), Quaternion.Euler(0f, i * 22.5f, 0f));
                BoxCollider box = part.AddComponent<BoxCollider>();
                box.size = new Vector3(2f * arenaRadius * (float)System.Math.Tan(11.25f * Mathf.Deg2Rad), floorHeight, 2f * arenaRadius);
            }
            return block;
        }
    }
}
