// Stand-in for the game (RoR2)'s RoR2.BodyIndex: the members the mod calls, not the real library.

namespace RoR2
{
    // A body prefab's place in BodyCatalog; None for no body.
    public enum BodyIndex
    {
        None = -1,
    }
}
