/*
 * Builds a body's skill slots through calls that must come in order. ClearGenericSkills removes
 * the template's slots. CreateGenericSkillWithSkillFamily then adds one GenericSkill per slot,
 * gives it an empty family and wires it into the SkillLocator. CreateSkillDef turns a SkillDefInfo
 * into a registered def. The Add…Skills methods append defs to a slot's family by way of the
 * SkillLocator, so each slot must exist before its skills are added. AddUnlockablesToFamily locks
 * variants by index, so it comes after they are added. Families and defs both go to Content for
 * the content pack.
 */
using System;
using RoR2;
using RoR2.Skills;
using UnityEngine;

namespace SasukeShippudenMod.Modules
{
    /// <summary>
    /// Builds a body's skill slots: one GenericSkill per slot with its own family, the skill defs,
    /// and the variants offered in each family.
    /// </summary>
    public static class Skills
    {
        // Removes the template's slots, so each slot added afterwards exists once.
        public static void ClearGenericSkills(GameObject targetPrefab)
        {
            // This covers GenericSkills on the prefab itself as well as on its children.
            foreach (GenericSkill skill in targetPrefab.GetComponentsInChildren<GenericSkill>())
            {
                // DestroyImmediate removes them at once, so the slots added next never sit beside
                // components that are still waiting to be destroyed.
                UnityEngine.Object.DestroyImmediate(skill);
            }
        }

        /// <summary>
        /// Adds a GenericSkill with a new, empty family and puts it in the SkillLocator's slot.
        /// A hidden slot is left out of character select.
        /// </summary>
        public static GenericSkill CreateGenericSkillWithSkillFamily(GameObject targetPrefab, SkillSlot skillSlot, bool hidden = false)
        {
            GenericSkill skill = targetPrefab.AddComponent<GenericSkill>();
            // The name is the prefab name plus the slot's enum name, so a prefab called Body gives
            // BodyPrimary for its primary slot.
            skill.skillName = targetPrefab.name + skillSlot;
            skill.hideInCharacterSelect = hidden;

            SkillFamily family = ScriptableObject.CreateInstance<SkillFamily>();
            // The family name likewise becomes BodyPrimaryFamily, which is distinct for each
            // prefab and slot.
            family.name = targetPrefab.name + skillSlot + "Family";
            // The family starts with no variants, and AddSkillsToFamily grows it.
            family.variants = new SkillFamily.Variant[0];
            skill._skillFamily = family;

            SkillLocator skillLocator = targetPrefab.GetComponent<SkillLocator>();
            // A slot value that matches no case, such as None, still gets its GenericSkill and a
            // registered family. No locator field points to it, though, so the Add…Skills methods
            // cannot reach it.
            switch (skillSlot)
            {
                case SkillSlot.Primary:
                    skillLocator.primary = skill;
                    break;
                case SkillSlot.Secondary:
                    skillLocator.secondary = skill;
                    break;
                case SkillSlot.Utility:
                    skillLocator.utility = skill;
                    break;
                case SkillSlot.Special:
                    skillLocator.special = skill;
                    break;
            }

            Content.AddSkillFamily(family);
            return skill;
        }

        public static SkillDef CreateSkillDef(SkillDefInfo skillDefInfo)
        {
            return CreateSkillDef<SkillDef>(skillDefInfo);
        }

        // Builds a def of type T from the info and registers it with Content.
        public static T CreateSkillDef<T>(SkillDefInfo skillDefInfo) where T : SkillDef
        {
            // The def is created as T, so a subclass such as SlotSteppedSkillDef keeps its own
            // type; only SkillDef's fields are set below.
            T skillDef = ScriptableObject.CreateInstance<T>();

            skillDef.skillName = skillDefInfo.skillName;
            skillDef.name = skillDefInfo.skillName;
            skillDef.skillNameToken = skillDefInfo.skillNameToken;
            skillDef.skillDescriptionToken = skillDefInfo.skillDescriptionToken;
            // The def holds the same array object as the info, not a copy of it.
            skillDef.keywordTokens = skillDefInfo.keywordTokens;
            skillDef.icon = skillDefInfo.skillIcon;

            skillDef.activationState = skillDefInfo.activationState;
            skillDef.activationStateMachineName = skillDefInfo.activationStateMachineName;
            skillDef.interruptPriority = skillDefInfo.interruptPriority;

            skillDef.baseRechargeInterval = skillDefInfo.baseRechargeInterval;
            skillDef.baseMaxStock = skillDefInfo.baseMaxStock;
            skillDef.rechargeStock = skillDefInfo.rechargeStock;
            skillDef.requiredStock = skillDefInfo.requiredStock;
            skillDef.stockToConsume = skillDefInfo.stockToConsume;

            skillDef.resetCooldownTimerOnUse = skillDefInfo.resetCooldownTimerOnUse;
            skillDef.fullRestockOnAssign = skillDefInfo.fullRestockOnAssign;
            skillDef.dontAllowPastMaxStocks = skillDefInfo.dontAllowPastMaxStocks;
            skillDef.mustKeyPress = skillDefInfo.mustKeyPress;
            skillDef.beginSkillCooldownOnSkillEnd = skillDefInfo.beginSkillCooldownOnSkillEnd;

            skillDef.isCombatSkill = skillDefInfo.isCombatSkill;
            skillDef.canceledFromSprinting = skillDefInfo.canceledFromSprinting;
            skillDef.cancelSprintingOnActivation = skillDefInfo.cancelSprintingOnActivation;
            skillDef.forceSprintDuringState = skillDefInfo.forceSprintDuringState;

            // Registering the def here puts it in the pack that ContentPacks builds.
            Content.AddSkillDef(skillDef);
            return skillDef;
        }

        public static void AddPrimarySkills(GameObject targetPrefab, params SkillDef[] skillDefs)
        {
            // The primary slot must already have been made by CreateGenericSkillWithSkillFamily;
            // otherwise primary is null and this line throws a NullReferenceException.
            AddSkillsToFamily(targetPrefab.GetComponent<SkillLocator>().primary.skillFamily, skillDefs);
        }

        public static void AddSecondarySkills(GameObject targetPrefab, params SkillDef[] skillDefs)
        {
            AddSkillsToFamily(targetPrefab.GetComponent<SkillLocator>().secondary.skillFamily, skillDefs);
        }

        public static void AddUtilitySkills(GameObject targetPrefab, params SkillDef[] skillDefs)
        {
            AddSkillsToFamily(targetPrefab.GetComponent<SkillLocator>().utility.skillFamily, skillDefs);
        }

        public static void AddSpecialSkills(GameObject targetPrefab, params SkillDef[] skillDefs)
        {
            AddSkillsToFamily(targetPrefab.GetComponent<SkillLocator>().special.skillFamily, skillDefs);
        }

        // Appends the defs as variants, in order; the first one in a family is its default.
        static void AddSkillsToFamily(SkillFamily skillFamily, SkillDef[] skillDefs)
        {
            foreach (SkillDef skillDef in skillDefs)
            {
                // The array grows by one for each def. Adding A and B to an empty family gives
                // length 1 and then 2, with B at index 1.
                Array.Resize(ref skillFamily.variants, skillFamily.variants.Length + 1);
                skillFamily.variants[skillFamily.variants.Length - 1] = new SkillFamily.Variant
                {
                    skillDef = skillDef,
                    viewableNode = new ViewablesCatalog.Node(skillDef.skillNameToken, false, null)
                };
            }
        }

        /// <summary>
        /// Locks variant i of the family behind the i-th unlockable; null leaves a variant
        /// unlocked from the start.
        /// </summary>
        public static void AddUnlockablesToFamily(SkillFamily skillFamily, params UnlockableDef[] unlockableDefs)
        {
            // The loop runs over the unlockables, not the variants. With variants [A, B] and
            // unlockables (null, u), only B is locked. Passing fewer unlockables leaves the later
            // variants untouched, and passing more than there are variants throws an
            // IndexOutOfRangeException.
            for (int i = 0; i < unlockableDefs.Length; i++)
            {
                skillFamily.variants[i].unlockableDef = unlockableDefs[i];
            }
        }
    }
}
