// Stand-in for the game (RoR2)'s RoR2.ItemCatalog: every item by index, not the real library.
using System.Collections.Generic;

namespace RoR2
{
    // Filled when the content packs load: the game's items first, then each pack's.
    public static class ItemCatalog
    {
        private static readonly List<ItemDef> itemDefs = new List<ItemDef>();

        public static int itemCount => itemDefs.Count;

        internal static void Add(ItemDef itemDef)
        {
            if (!itemDef || itemDefs.Contains(itemDef)) return;
            itemDefs.Add(itemDef);
        }

        public static ItemDef GetItemDef(ItemIndex itemIndex)
        {
            int index = (int)itemIndex;
            return index >= 0 && index < itemDefs.Count ? itemDefs[index] : null;
        }

        // By the def's name or its name token (the host's `give` names items by token).
        public static ItemIndex FindItemIndex(string itemName)
        {
            int index = itemDefs.FindIndex(itemDef => itemDef.name == itemName || itemDef.nameToken == itemName);
            return index >= 0 ? (ItemIndex)index : ItemIndex.None;
        }
    }
}
