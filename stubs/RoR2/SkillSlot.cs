// Stand-in for the game (RoR2)'s RoR2.SkillSlot: the members the mod calls, not the real library.

namespace RoR2
{
    public enum SkillSlot
    {
        None = -1,
        Primary,
        Secondary,
        Utility,
        Special,
    }
}
