// Stand-in for the game (RoR2)'s RoR2.CharacterBody: the inventory-changed event the mod's items hook, not the real library.
using System;

namespace RoR2
{
    public partial class CharacterBody
    {
        public static event Action<CharacterBody> onBodyInventoryChangedGlobal;

        // The game runs this when the body's inventory changes (an item given or taken).
        internal void OnInventoryChanged()
        {
            onBodyInventoryChangedGlobal?.Invoke(this);
        }
    }
}
