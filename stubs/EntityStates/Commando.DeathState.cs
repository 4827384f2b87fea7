// Stand-in for the game's EntityStates's EntityStates.Commando.DeathState: the members the mod calls, not the real library.
using UnityEngine;
using UnityEngine.Networking;

namespace EntityStates.Commando
{
    // A body's death: nothing interrupts it, and the server removes the body after 4 s.
    public partial class DeathState : global::EntityStates.BaseState
    {
        private const float bodyPreservationDuration = 4f;

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (NetworkServer.active && fixedAge >= bodyPreservationDuration) Destroy(gameObject);
        }

        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Death;
    }
}
