// Stand-in for the game (RoR2)'s RoR2.Skills.SkillFamily: the members the mod calls, not the real library.
using UnityEngine;

namespace RoR2.Skills
{
    // The skills a slot can hold: the loadout picks one variant; the first is used otherwise.
    public partial class SkillFamily : ScriptableObject
    {
        public Variant[] variants = new Variant[0];

        internal SkillDef defaultSkillDef => variants != null && variants.Length > 0 ? variants[0].skillDef : null;

        public struct Variant
        {
            public SkillDef skillDef;
            public UnlockableDef unlockableDef;
            public ViewablesCatalog.Node viewableNode;
        }
    }
}
