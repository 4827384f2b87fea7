// Stand-in for the game (RoR2)'s RoR2.SurvivorCatalog: the survivors of character select, not the real library.
using System.Collections.Generic;

namespace RoR2
{
    // Filled when the content packs load.
    public static class SurvivorCatalog
    {
        private static readonly List<SurvivorDef> survivorDefs = new List<SurvivorDef>();

        public static IEnumerable<SurvivorDef> allSurvivorDefs => survivorDefs;

        internal static void Add(SurvivorDef survivorDef)
        {
            if (!survivorDef || survivorDefs.Contains(survivorDef)) return;
            survivorDefs.Add(survivorDef);
        }
    }
}
