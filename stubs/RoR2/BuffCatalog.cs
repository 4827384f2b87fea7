// Stand-in for the game (RoR2)'s RoR2.BuffCatalog: every buff by index, not the real library.
// FindBuffIndex only the tests call, to look a buff up by name.
using System.Collections.Generic;

namespace RoR2
{
    // Filled when the content packs load: the game's buffs first, then each pack's.
    public static class BuffCatalog
    {
        private static readonly List<BuffDef> buffDefs = new List<BuffDef>();

        public static int buffCount => buffDefs.Count;

        internal static void Add(BuffDef buffDef)
        {
            if (!buffDef || buffDefs.Contains(buffDef)) return;
            buffDef.buffIndex = (BuffIndex)buffDefs.Count;
            buffDefs.Add(buffDef);
        }

        public static BuffDef GetBuffDef(BuffIndex buffIndex)
        {
            int index = (int)buffIndex;
            return index >= 0 && index < buffDefs.Count ? buffDefs[index] : null;
        }

        public static BuffIndex FindBuffIndex(string buffName)
        {
            int index = buffDefs.FindIndex(buffDef => buffDef.name == buffName);
            return index >= 0 ? (BuffIndex)index : BuffIndex.None;
        }
    }
}
