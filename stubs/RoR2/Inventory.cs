// Stand-in for the game (RoR2)'s RoR2.Inventory: the members the mod calls, not the real library.
using System.Collections.Generic;
using UnityEngine.Networking;
using RoR2;

namespace RoR2
{
    /// <summary>
    /// A master's items, counted by ItemDef. Each change tells the bodies that use this inventory (their stats are redone and
    /// CharacterBody.onBodyInventoryChangedGlobal is raised).
    /// </summary>
    public partial class Inventory : global::UnityEngine.Networking.NetworkBehaviour
    {
        private readonly Dictionary<ItemDef, int> items = new Dictionary<ItemDef, int>();

        public void GiveItem(ItemDef itemDef, int count = 1)
        {
            if (!itemDef || count <= 0) return;
            items[itemDef] = GetItemCount(itemDef) + count;
            Changed();
        }

        public int GetItemCount(ItemDef itemDef) => itemDef && items.TryGetValue(itemDef, out int count) ? count : 0;

        // No item is temporarily disabled here, so this is the plain count.
        public int GetItemCountEffective(ItemDef itemDef) => GetItemCount(itemDef);

        private void Changed()
        {
            foreach (CharacterBody body in new List<CharacterBody>(CharacterBody.readOnlyInstancesList))
            {
                if (body && body.inventory == this) body.InventoryChanged();
            }
        }
    }
}
