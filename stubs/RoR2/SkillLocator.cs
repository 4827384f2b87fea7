// Stand-in for the game (RoR2)'s RoR2.SkillLocator: the members the mod calls, not the real library.
using UnityEngine;

namespace RoR2
{
    // Which of the body's GenericSkills fills each slot, and the passive shown beside them.
    public partial class SkillLocator : MonoBehaviour
    {
        public GenericSkill primary;
        public GenericSkill secondary;
        public GenericSkill utility;
        public GenericSkill special;
        public PassiveSkill passiveSkill;

        public SkillSlot FindSkillSlot(GenericSkill skillComponent)
        {
            if (!skillComponent) return SkillSlot.None;
            if (skillComponent == primary) return SkillSlot.Primary;
            if (skillComponent == secondary) return SkillSlot.Secondary;
            if (skillComponent == utility) return SkillSlot.Utility;
            if (skillComponent == special) return SkillSlot.Special;
            return SkillSlot.None;
        }

        public struct PassiveSkill
        {
            public bool enabled;
            public string skillNameToken;
            public string skillDescriptionToken;
            public Sprite icon;
        }
    }
}
