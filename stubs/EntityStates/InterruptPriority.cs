// Stand-in for the game's EntityStates's EntityStates.InterruptPriority: the members the mod calls, not the real library.

namespace EntityStates
{
    // Ordered as in the game: a state gives way to an interrupt of at least its minimum priority.
    public enum InterruptPriority
    {
        Any = 0,
        Skill = 1,
        PrioritySkill = 2,
        Pain = 3,
        Frozen = 5,
        Death = 7,
    }
}
