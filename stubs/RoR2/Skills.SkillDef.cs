// Stand-in for the game (RoR2)'s RoR2.Skills.SkillDef: the members the mod calls, not the real library.
using EntityStates;
using UnityEngine;

namespace RoR2.Skills
{
    /// <summary>
    /// What a skill is: the state it starts on which machine and at what interrupt priority,
    /// its stock and cooldown. GenericSkill holds one and asks it the questions below.
    /// </summary>
    public partial class SkillDef : ScriptableObject
    {
        public string skillName;
        public string skillNameToken;
        public string skillDescriptionToken;
        public string[] keywordTokens;
        public Sprite icon;

        public SerializableEntityStateType activationState;
        public string activationStateMachineName;
        public InterruptPriority interruptPriority = InterruptPriority.Any;

        public float baseRechargeInterval = 1f;
        public int baseMaxStock = 1;
        public int rechargeStock = 1;
        public int requiredStock = 1;
        public int stockToConsume = 1;

        public bool resetCooldownTimerOnUse;
        public bool fullRestockOnAssign = true;
        public bool dontAllowPastMaxStocks;
        public bool beginSkillCooldownOnSkillEnd;
        public bool mustKeyPress;
        public bool isCombatSkill = true;
        public bool canceledFromSprinting;
        public bool cancelSprintingOnActivation = true;
        public bool forceSprintDuringState;

        // Per-slot data a def keeps on the GenericSkill holding it.
        internal class BaseSkillInstanceData
        {
        }

        internal virtual BaseSkillInstanceData OnAssigned(GenericSkill skillSlot) => null;

        internal void OnUnassigned(GenericSkill skillSlot) { }

        internal int GetMaxStock(GenericSkill skillSlot) => baseMaxStock;

        internal float GetRechargeInterval(GenericSkill skillSlot) => baseRechargeInterval;

        internal int GetRechargeStock(GenericSkill skillSlot) => rechargeStock;

        internal bool IsReady(GenericSkill skillSlot) => skillSlot.stock >= requiredStock;

        // Ready, and its machine free of a pending state and willing to be interrupted.
        internal bool CanExecute(GenericSkill skillSlot)
        {
            EntityStateMachine machine = skillSlot.stateMachine;
            return IsReady(skillSlot) && machine && !machine.HasPendingState() && machine.CanInterruptState(interruptPriority);
        }

        internal virtual EntityState InstantiateNextState(GenericSkill skillSlot)
        {
            EntityState state = EntityStateMachine.InstantiateState(activationState);
            if (state is BaseSkillState skillState) skillState.activatorSkillSlot = skillSlot;
            return state;
        }

        // Starts the state on the skill's machine and spends the stock.
        internal virtual void OnExecute(GenericSkill skillSlot)
        {
            skillSlot.stateMachine.SetInterruptState(InstantiateNextState(skillSlot), interruptPriority);
            CharacterBody body = skillSlot.characterBody;
            if (cancelSprintingOnActivation && body) body.isSprinting = false;
            skillSlot.stock -= stockToConsume;
            if (resetCooldownTimerOnUse) skillSlot.rechargeStopwatch = 0f;
            if (body) body.OnSkillActivated(skillSlot);
        }

        internal virtual void OnFixedUpdate(GenericSkill skillSlot, float deltaTime)
        {
            skillSlot.RunRecharge(deltaTime);
        }
    }
}
