// Stand-in for the game's EntityStates's EntityStates.FalseSonBoss.SkyJumpDeathState: the members the mod calls, not the real library.
using System;

namespace EntityStates.FalseSonBoss
{
    /// <summary>
    /// The False Son's death: entering it raises <see cref="falseSonDeathEvent"/>, as the game
    /// does when the boss falls. It is the death state of the False Son body the game's assets
    /// serve (FalseSonBossBody).
    /// </summary>
    public partial class SkyJumpDeathState : global::EntityStates.BaseState
    {
        public static event Action falseSonDeathEvent;

        public override void OnEnter()
        {
            base.OnEnter();
            falseSonDeathEvent?.Invoke();
        }

        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Death;
    }
}
