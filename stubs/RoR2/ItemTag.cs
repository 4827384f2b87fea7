// Stand-in for the game (RoR2)'s RoR2.ItemTag: the members the mod calls, not the real library.
using RoR2;

namespace RoR2
{
    public enum ItemTag
    {
    }
}
