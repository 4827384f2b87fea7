using RoR2;
using UnityEngine;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.SkillStates
{
    /// <summary>
    /// Combo-state cancels: a second skill press while a combo plays can cancel it early.
    /// </summary>
    internal static class SkillCancel
    {
        /// <summary>
        /// A second skill press is a cancel.
        ///
        /// - Any unclaimed press counts.
        ///
        /// - A claimed press counts only when held presses count and the skill does not require
        ///   a fresh key press.
        /// </summary>
        public static bool Requested(SkillLocator skills, InputBankTest inputs, bool heldCounts)
        {
            if (!skills || !inputs) return false;

            return Wants(skills.primary, inputs.skill1, heldCounts) ||
                   Wants(skills.secondary, inputs.skill2, heldCounts) ||
                   Wants(skills.utility, inputs.skill3, heldCounts) ||
                   Wants(skills.special, inputs.skill4, heldCounts);
        }

        private static bool Wants(GenericSkill skill, InputBankTest.ButtonState button, bool heldCounts)
        {
            if (!skill || !button.down) return false;
            // A press another state already claimed cancels only when held presses count and the
            // skill accepts a held key.
            if (button.hasPressBeenClaimed && (skill.mustKeyPress || !heldCounts)) return false;

            // Only a skill that can fire counts, so pressing one on cooldown never cancels a
            // combo.
            return skill.IsReady();
        }

        /// <summary>
        /// Returns the body's "Weapon" state machine to idle if it is not already in its main state.
        /// </summary>
        public static void CancelCombo(GameObject body)
        {
            EntityStateMachine conductor = EntityStateMachine.FindByCustomName(body, "Weapon");
            // Idle is set only outside the main state, so an idle machine is not restarted.
            if (conductor && !conductor.IsInMainState())
                conductor.SetState(new EntityStates.Idle());
        }
    }
}
