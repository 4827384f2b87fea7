// Stand-in for the game (RoR2)'s CharacterBody.SetLoadoutServer: a spawned body takes its master's loadout, not the real library.

namespace RoR2
{
    public partial class CharacterBody
    {
        // The skin index the model's skin controller applies at its Start, and each slot's picked
        // variant as the slot's base skill (slots by their index among the body's GenericSkills).
        internal void SetLoadoutServer(Loadout loadout)
        {
            skinIndex = loadout.bodyLoadoutManager.GetSkinIndex(bodyIndex);
            GenericSkill[] slots = gameObject.GetComponents<GenericSkill>();
            for (int i = 0; i < slots.Length; i++)
            {
                Skills.SkillFamily family = slots[i].skillFamily;
                uint variant = loadout.bodyLoadoutManager.GetSkillVariant(bodyIndex, i);
                if (family && variant < family.variants.Length) slots[i].SetBaseSkill(family.variants[variant].skillDef);
            }
        }
    }
}
