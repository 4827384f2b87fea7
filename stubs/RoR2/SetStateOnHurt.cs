// Stand-in for the game (RoR2)'s RoR2.SetStateOnHurt: the members the mod calls, not the real library.
using EntityStates;
using UnityEngine;

namespace RoR2
{
    /// <summary>
    /// Stuns its body: the target machine is interrupted (at Pain priority) by a StunState for the
    /// given time and the idle machines go idle. A hit carrying Stun1s stuns for 1 s.
    /// </summary>
    public partial class SetStateOnHurt : MonoBehaviour
    {
        public EntityStateMachine targetStateMachine;
        public EntityStateMachine[] idleStateMachine = new EntityStateMachine[0];
        public bool canBeStunned = true;
        public bool canBeHitStunned = true;
        public bool canBeFrozen = true;

        public static void SetStunOnObject(GameObject target, float duration)
        {
            SetStateOnHurt setStateOnHurt = target ? target.GetComponent<SetStateOnHurt>() : null;
            if (setStateOnHurt) setStateOnHurt.SetStun(duration);
        }

        private void SetStun(float duration)
        {
            if (!canBeStunned || !targetStateMachine) return;
            if (!targetStateMachine.SetInterruptState(new StunState { stunDuration = duration }, InterruptPriority.Pain)) return;
            if (idleStateMachine == null) return;
            foreach (EntityStateMachine machine in idleStateMachine)
            {
                if (machine) machine.SetNextState(new Idle());
            }
        }

        // Called by HealthComponent for each hit it takes.
        internal void OnTakeDamageServer(DamageReport damageReport)
        {
            DamageInfo info = damageReport != null ? damageReport.damageInfo : null;
            HealthComponent victim = damageReport != null ? damageReport.victim : null;
            if (info == null || !victim || !victim.alive) return;
            if ((info.damageType.damageType & DamageType.Stun1s) != 0) SetStun(1f);
        }
    }
}
