// Stand-in for the game (RoR2)'s RoR2.UnlockableCatalog: every unlockable by name, not the real library.
using System.Collections.Generic;

namespace RoR2
{
    // Filled when the content packs load.
    public static class UnlockableCatalog
    {
        private static readonly List<UnlockableDef> unlockableDefs = new List<UnlockableDef>();

        public static IEnumerable<UnlockableDef> allUnlockableDefs => unlockableDefs;

        internal static void Add(UnlockableDef unlockableDef)
        {
            if (!unlockableDef || unlockableDefs.Contains(unlockableDef)) return;
            unlockableDef.index = unlockableDefs.Count;
            unlockableDefs.Add(unlockableDef);
        }

        public static UnlockableDef GetUnlockableDef(string name)
        {
            return unlockableDefs.Find(unlockableDef => unlockableDef.cachedName == name);
        }
    }
}
