// Stand-in for the game (RoR2)'s RoR2.Skills.SteppedSkillDef: the members the mod calls, not the real library.
using EntityStates;

namespace RoR2.Skills
{
    /// <summary>
    /// A combo skill: each use hands its state the slot's current step (IStepSetter.SetStep)
    /// before OnEnter, then moves to the next step, cycling through stepCount. While the slot
    /// could fire but waits longer than stepGraceDuration, the step goes back to 0.
    /// </summary>
    public partial class SteppedSkillDef : SkillDef
    {
        public int stepCount = 2;
        public float stepGraceDuration = 0.1f;

        public interface IStepSetter
        {
            void SetStep(int i);
        }

        internal class InstanceData : BaseSkillInstanceData
        {
            internal int step;
            internal float stepResetTimer;
        }

        internal override BaseSkillInstanceData OnAssigned(GenericSkill skillSlot) => new InstanceData();

        internal override EntityState InstantiateNextState(GenericSkill skillSlot)
        {
            EntityState state = base.InstantiateNextState(skillSlot);
            if (state is IStepSetter stepSetter && skillSlot.skillInstanceData is InstanceData data) stepSetter.SetStep(data.step);
            return state;
        }

        internal override void OnExecute(GenericSkill skillSlot)
        {
            base.OnExecute(skillSlot);
            if (skillSlot.skillInstanceData is InstanceData data)
            {
                data.step++;
                if (data.step >= stepCount) data.step = 0;
            }
        }

        internal override void OnFixedUpdate(GenericSkill skillSlot, float deltaTime)
        {
            base.OnFixedUpdate(skillSlot, deltaTime);
            if (!(skillSlot.skillInstanceData is InstanceData data)) return;
            EntityStateMachine machine = skillSlot.stateMachine;
            if (machine && !machine.HasPendingState() && machine.CanInterruptState(interruptPriority)) data.stepResetTimer += deltaTime;
            else data.stepResetTimer = 0f;
            if (data.stepResetTimer > stepGraceDuration) data.step = 0;
        }
    }
}
