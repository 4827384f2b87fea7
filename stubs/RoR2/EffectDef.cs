// Stand-in for the game (RoR2)'s RoR2.EffectDef: an effect prefab for the catalog, not the real library.
using UnityEngine;
using RoR2;

namespace RoR2
{
    // An effect prefab as the effect catalog holds it.
    public partial class EffectDef
    {
        private readonly GameObject prefab;

        public EffectDef(GameObject effectPrefab)
        {
            prefab = effectPrefab;
        }
    }
}
