// Stand-in for the KizunaMod framework's item expansion and tier, not the real framework.
using System.Collections.Generic;
using RoR2;
using RoR2.ExpansionManagement;
using UnityEngine;

namespace KizunaMod
{
    /// <summary>The expansion that items of the Kizuna character mods require.</summary>
    public static partial class KizunaExpansion
    {
        public static ExpansionDef def = Make();

        private static ExpansionDef Make()
        {
            ExpansionDef expansion = ScriptableObject.CreateInstance<ExpansionDef>();
            expansion.name = "KizunaMod";
            return expansion;
        }
    }

    /// <summary>Ichiraku, Kizuna's shop of items.</summary>
    public static partial class Ichiraku
    {
        /// <summary>Kizuna's own item tier: the items put in it are recorded.</summary>
        public static partial class KizunaTier
        {
            private static readonly List<ItemDef> items = new List<ItemDef>();

            public static void Assign(ItemDef item)
            {
                items.Add(item);
            }
        }
    }
}
