// Stand-in for the game's EntityStates's EntityStates.Idle: the members the mod calls, not the real library.

namespace EntityStates
{
    // Does nothing: the resting state of a machine such as "Weapon" between skills.
    public partial class Idle : EntityState
    {
        public Idle() { }
    }
}
