// Stand-in for the game (RoR2)'s RoR2.EffectCatalog: every registered effect prefab, not the real library.
using System.Collections.Generic;
using UnityEngine;

namespace RoR2
{
    // Filled when the content packs load.
    public static class EffectCatalog
    {
        private static readonly List<EffectDef> effectDefs = new List<EffectDef>();

        public static int effectCount => effectDefs.Count;

        internal static void Add(EffectDef effectDef)
        {
            if (effectDef == null || effectDefs.Contains(effectDef)) return;
            effectDef.index = effectDefs.Count;
            effectDefs.Add(effectDef);
        }

        public static EffectDef FindEffectDef(GameObject prefab)
        {
            return effectDefs.Find(effectDef => effectDef.prefab == prefab);
        }
    }
}
