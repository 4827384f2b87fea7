// Stand-in for the game (RoR2)'s RoR2.ViewablesCatalog: the "new" marker nodes of the logbook and loadout, not the real library.

namespace RoR2
{
    public static class ViewablesCatalog
    {
        // Inert: a name in the tree of things a player has seen; nothing here reads it.
        public class Node
        {
            public Node(string name, bool isFolder, Node parent = null)
            {
            }
        }
    }
}
