// Stand-in for the game (RoR2)'s RoR2.MasterCatalog: every master prefab by name, not the real library.
using System.Collections.Generic;
using UnityEngine;

namespace RoR2
{
    // Filled when the content packs load.
    public static class MasterCatalog
    {
        private static readonly List<GameObject> masterPrefabs = new List<GameObject>();

        internal static void Add(GameObject masterPrefab)
        {
            if (masterPrefab && !masterPrefabs.Contains(masterPrefab)) masterPrefabs.Add(masterPrefab);
        }

        public static GameObject FindMasterPrefab(string masterName)
        {
            return masterPrefabs.Find(prefab => prefab.name == masterName);
        }
    }
}
