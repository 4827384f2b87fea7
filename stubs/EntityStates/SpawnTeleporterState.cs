// Stand-in for the game's EntityStates's EntityStates.SpawnTeleporterState: the members the mod calls, not the real library.

namespace EntityStates
{
    // A body arriving by teleporter: it stands for a few seconds, then goes to its main state.
    public partial class SpawnTeleporterState : BaseState
    {
        private const float duration = 4f;

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (fixedAge >= duration && isAuthority) outer.SetNextStateToMain();
        }

        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Death;
    }
}
