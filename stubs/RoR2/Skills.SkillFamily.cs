// Stand-in for the game (RoR2)'s RoR2.Skills.SkillFamily: the members the mod calls, not the real library.
using UnityEngine;

namespace RoR2.Skills
{
    // The skills a slot can hold: the loadout picks one variant; the default one is used otherwise.
    public partial class SkillFamily : ScriptableObject
    {
        public Variant[] variants = new Variant[0];
        public uint defaultVariantIndex;

        public SkillDef defaultSkillDef => variants != null && defaultVariantIndex < variants.Length ? variants[defaultVariantIndex].skillDef : null;

        // The catalog's index, set when the skill catalog is built.
        public int catalogIndex { get; set; } = -1;

        public struct Variant
        {
            public SkillDef skillDef;
            public UnlockableDef unlockableDef;
            public ViewablesCatalog.Node viewableNode;
        }
    }
}
