// Stand-in for the game's EntityStates.Uninitialized: a machine's state before it starts, not the real library.

namespace EntityStates
{
    // Held from a machine's Awake until its Start enters the initial state.
    internal class Uninitialized : EntityState
    {
    }
}
