using EntityStates;
using UnityEngine;

namespace SasukeShippudenMod.Modules
{
    /// <summary>
    /// What Skills.CreateSkillDef builds a skill def from. Fields a caller leaves out keep the
    /// usual values: one stock, used and regained one at a time, full on assign, a combat skill
    /// that ends sprinting.
    /// </summary>
    public class SkillDefInfo
    {
        public string skillName;
        public string skillNameToken;
        public string skillDescriptionToken;
        public string[] keywordTokens = new string[0];
        public Sprite skillIcon;

        public SerializableEntityStateType activationState;
        public string activationStateMachineName;
        public InterruptPriority interruptPriority = InterruptPriority.Any;

        public float baseRechargeInterval;
        public int baseMaxStock = 1;
        public int rechargeStock = 1;
        public int requiredStock = 1;
        public int stockToConsume = 1;

        public bool resetCooldownTimerOnUse;
        public bool fullRestockOnAssign = true;
        public bool dontAllowPastMaxStocks;
        public bool mustKeyPress;
        public bool beginSkillCooldownOnSkillEnd;

        public bool isCombatSkill = true;
        public bool canceledFromSprinting;
        public bool cancelSprintingOnActivation = true;
        public bool forceSprintDuringState;

        public SkillDefInfo() { }

        /// <summary>
        /// A primary: no cooldown, held down to repeat. An agile one is used while sprinting
        /// without ending the sprint, and its description gets the Agile keyword.
        /// </summary>
        public SkillDefInfo(string skillName, string skillNameToken, string skillDescriptionToken, Sprite skillIcon,
            SerializableEntityStateType activationState, string activationStateMachineName, bool agile)
        {
            this.skillName = skillName;
            this.skillNameToken = skillNameToken;
            this.skillDescriptionToken = skillDescriptionToken;
            this.skillIcon = skillIcon;

            this.activationState = activationState;
            this.activationStateMachineName = activationStateMachineName;

            cancelSprintingOnActivation = !agile;
            if (agile) keywordTokens = new[] { "KEYWORD_AGILE" };
        }
    }
}
