// Stand-in for the game's EntityStates's EntityStates.BaseSkillState: the members the mod calls, not the real library.
using RoR2;

namespace EntityStates
{
    /// <summary>
    /// A state a skill starts. GenericSkill sets <see cref="activatorSkillSlot"/> before OnEnter,
    /// so the state can tell whether its key is still held.
    /// </summary>
    public partial class BaseSkillState : BaseState
    {
        internal GenericSkill activatorSkillSlot { get; set; }

        // True while the button of the slot that started this state is down.
        public bool IsKeyDownAuthority()
        {
            InputBankTest bank = inputBank;
            SkillLocator skills = skillLocator;
            if (!bank || !skills || !activatorSkillSlot) return false;
            switch (skills.FindSkillSlot(activatorSkillSlot))
            {
                case SkillSlot.Primary: return bank.skill1.down;
                case SkillSlot.Secondary: return bank.skill2.down;
                case SkillSlot.Utility: return bank.skill3.down;
                case SkillSlot.Special: return bank.skill4.down;
                default: return false;
            }
        }
    }
}
