// Stand-in for the game (RoR2)'s RoR2.BodyCatalog: the members the mod calls, not the real library.
using System.Collections.Generic;
using UnityEngine;

namespace RoR2
{
    /// <summary>
    /// Every body prefab by index and by name (the prefab's name), filled when the content packs
    /// load (ContentManager.LoadContentPacks). A game body served by LegacyResourcesAPI after
    /// that is added on first load.
    /// </summary>
    public static class BodyCatalog
    {
        private static readonly List<GameObject> bodyPrefabs = new List<GameObject>();

        internal static void Add(GameObject bodyPrefab)
        {
            if (!bodyPrefab || bodyPrefabs.Contains(bodyPrefab)) return;
            bodyPrefabs.Add(bodyPrefab);
            CharacterBody body = bodyPrefab.GetComponent<CharacterBody>();
            if (body) body.bodyIndex = (BodyIndex)(bodyPrefabs.Count - 1);
        }

        public static BodyIndex FindBodyIndex(string bodyName)
        {
            int index = bodyPrefabs.FindIndex(prefab => prefab.name == bodyName);
            return index >= 0 ? (BodyIndex)index : BodyIndex.None;
        }

        // A prefab's index, or the index a spawned body carries from its prefab.
        public static BodyIndex FindBodyIndex(GameObject bodyObject)
        {
            if (!bodyObject) return BodyIndex.None;
            int index = bodyPrefabs.IndexOf(bodyObject);
            if (index >= 0) return (BodyIndex)index;
            CharacterBody body = bodyObject.GetComponent<CharacterBody>();
            return body ? body.bodyIndex : BodyIndex.None;
        }

        public static GameObject FindBodyPrefab(string bodyName)
        {
            return GetBodyPrefab(FindBodyIndex(bodyName));
        }

        private static GameObject GetBodyPrefab(BodyIndex bodyIndex)
        {
            int index = (int)bodyIndex;
            return index >= 0 && index < bodyPrefabs.Count ? bodyPrefabs[index] : null;
        }

        public static string GetBodyName(BodyIndex bodyIndex)
        {
            GameObject prefab = GetBodyPrefab(bodyIndex);
            return prefab ? prefab.name : null;
        }
    }
}
