// Stand-in for the game's EntityStates.StunState: a stunned body, not the real library.

namespace EntityStates
{
    // Set by SetStateOnHurt: the body does nothing for stunDuration, then returns to its main state.
    public class StunState : BaseState
    {
        internal float stunDuration = 0.35f;

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (fixedAge >= stunDuration && isAuthority) outer.SetNextStateToMain();
        }

        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Frozen;
    }
}
