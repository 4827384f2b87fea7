using RoR2.Skills;

namespace SasukeShippudenMod.Modules
{
    /// <summary>
    /// A combo skill: each use hands its state the next step (IStepSetter.SetStep), cycling
    /// through stepCount steps. The step is kept per skill slot, in the slot's instance data, and
    /// goes back to the first step when the slot waits longer than stepGraceDuration between
    /// uses.
    /// </summary>
    public class SlotSteppedSkillDef : SteppedSkillDef
    {
    }
}
