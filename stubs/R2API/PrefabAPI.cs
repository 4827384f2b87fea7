// Stand-in for R2API's R2API.PrefabAPI: the members the mod calls, not the real library.
using UnityEngine;
using R2API;

namespace R2API
{
    // InstantiateClone makes a prefab copy of g under the new name: like the game's assets it is never live, and Instantiate of it is.
    public static partial class PrefabAPI
    {
        public static GameObject InstantiateClone(this GameObject g, string nameToSet, bool registerNetwork)
        {
            GameObject clone = World.InstantiatePrefab(g);
            clone.name = nameToSet;
            return clone;
        }

        public static GameObject InstantiateClone(this GameObject g, string nameToSet) => InstantiateClone(g, nameToSet, true);
    }
}
