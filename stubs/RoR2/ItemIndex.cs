// Stand-in for the game (RoR2)'s RoR2.ItemIndex: an item's place in ItemCatalog, not the real library.

namespace RoR2
{
    public enum ItemIndex
    {
        None = -1,
    }
}
