// Stand-in for the game (RoR2)'s RoR2.GenericSkill: the members the mod calls, not the real library.
// SetBaseSkill and rechargeStopwatch the tests use too, to put a variant in a slot and to read its cooldown.
using System.Collections.Generic;
using RoR2.Skills;
using UnityEngine;

namespace RoR2
{
    /// <summary>
    /// A body's skill slot. It holds a SkillDef (the family's default, or one set with
    /// SetBaseSkill; a skill override outranks it), its stock and its cooldown, which runs each
    /// fixed step. ExecuteIfReady starts the def's state on the def's machine.
    /// </summary>
    public partial class GenericSkill : MonoBehaviour
    {
        public string skillName;
        public bool hideInCharacterSelect;
        public SkillFamily _skillFamily;

        public SkillFamily skillFamily => _skillFamily;
        private SkillDef baseSkill;
        public SkillDef skillDef { get; private set; }
        internal SkillDef.BaseSkillInstanceData skillInstanceData { get; private set; }

        public int stock { get; set; }
        public float rechargeStopwatch { get; set; }

        public int maxStock => skillDef ? skillDef.GetMaxStock(this) : 1;
        private float finalRechargeInterval => skillDef ? skillDef.GetRechargeInterval(this) : 0f;
        public bool mustKeyPress => skillDef && skillDef.mustKeyPress;
        internal CharacterBody characterBody => GetComponent<CharacterBody>();

        // The machine the current def's states run on, found by its custom name.
        internal EntityStateMachine stateMachine { get; private set; }

        // A slot's own skill, and the one override kind the mod sets, which outranks it.
        public enum SkillOverridePriority
        {
            Default,
            Contextual,
        }

        private struct SkillOverride
        {
            public object source;
            public SkillDef skillDef;
            public SkillOverridePriority priority;
        }

        private List<SkillOverride> skillOverrides;

        private void Awake()
        {
            // Runtime data is never shared with the prefab this slot was cloned from.
            skillOverrides = new List<SkillOverride>();
            skillDef = null;
            skillInstanceData = null;
            stateMachine = null;
            SetBaseSkill(baseSkill ? baseSkill : skillFamily ? skillFamily.defaultSkillDef : null);
        }

        private void FixedUpdate()
        {
            if (skillDef) skillDef.OnFixedUpdate(this, Time.fixedDeltaTime);
        }

        public void SetBaseSkill(SkillDef newSkillDef)
        {
            baseSkill = newSkillDef;
            Refresh();
        }

        // The def from source outranks the base skill while set; the highest priority, then the latest, wins.
        public void SetSkillOverride(object source, SkillDef skillDef, SkillOverridePriority priority)
        {
            if (skillOverrides == null) skillOverrides = new List<SkillOverride>();
            if (skillOverrides.FindIndex(o => o.source == source && o.skillDef == skillDef && o.priority == priority) >= 0) return;
            skillOverrides.Add(new SkillOverride { source = source, skillDef = skillDef, priority = priority });
            Refresh();
        }

        public void UnsetSkillOverride(object source, SkillDef skillDef, SkillOverridePriority priority)
        {
            if (skillOverrides == null) return;
            int index = skillOverrides.FindIndex(o => o.source == source && o.skillDef == skillDef && o.priority == priority);
            if (index < 0) return;
            skillOverrides.RemoveAt(index);
            Refresh();
        }

        private void Refresh()
        {
            SkillDef wanted = baseSkill;
            SkillOverridePriority best = SkillOverridePriority.Default;
            if (skillOverrides != null)
            {
                foreach (SkillOverride o in skillOverrides)
                {
                    if (o.priority >= best)
                    {
                        best = o.priority;
                        wanted = o.skillDef;
                    }
                }
            }
            if (wanted == skillDef) return;
            if (skillDef) skillDef.OnUnassigned(this);
            skillDef = wanted;
            skillInstanceData = null;
            stateMachine = null;
            if (!skillDef) return;
            stateMachine = EntityStateMachine.FindByCustomName(gameObject, skillDef.activationStateMachineName);
            skillInstanceData = skillDef.OnAssigned(this);
            rechargeStopwatch = 0f;
            if (skillDef.fullRestockOnAssign || stock > maxStock) stock = maxStock;
        }

        public bool IsReady() => skillDef && skillDef.IsReady(this);

        private bool CanExecute() => skillDef && skillDef.CanExecute(this);

        internal bool ExecuteIfReady()
        {
            if (!CanExecute()) return false;
            skillDef.OnExecute(this);
            return true;
        }

        // The cooldown runs while stock is short, except during the skill's own state when the
        // def waits for the skill to end; a full interval gives back rechargeStock.
        public void RunRecharge(float dt)
        {
            if (!skillDef || stock >= maxStock) return;
            if (!skillDef.beginSkillCooldownOnSkillEnd || !stateMachine || stateMachine.state == null
                || stateMachine.state.GetType() != skillDef.activationState.stateType)
            {
                rechargeStopwatch += dt;
            }
            if (rechargeStopwatch >= finalRechargeInterval)
            {
                stock = Mathf.Min(stock + skillDef.GetRechargeStock(this), maxStock);
                rechargeStopwatch = 0f;
            }
        }
    }
}
