// Stand-in for the game (RoR2)'s RoR2.CharacterDeathBehavior: the members the mod calls, not the real library.
using EntityStates;
using UnityEngine;

namespace RoR2
{
    /// <summary>
    /// When its body dies (GlobalEventManager.onCharacterDeathGlobal names it the victim), the
    /// death machine goes to deathState and the idle machines go idle.
    /// </summary>
    public partial class CharacterDeathBehavior : MonoBehaviour
    {
        public EntityStateMachine deathStateMachine;
        public SerializableEntityStateType deathState;
        public EntityStateMachine[] idleStateMachine = new EntityStateMachine[0];

        private static bool listening;

        private void Awake()
        {
            if (listening) return;
            listening = true;
            GlobalEventManager.onCharacterDeathGlobal += report =>
            {
                CharacterDeathBehavior behavior = report != null && report.victim ? report.victim.GetComponent<CharacterDeathBehavior>() : null;
                if (behavior) behavior.OnDeath();
            };
        }

        private void OnDeath()
        {
            if (deathStateMachine) deathStateMachine.SetNextState(EntityStateMachine.InstantiateState(deathState));
            if (idleStateMachine == null) return;
            foreach (EntityStateMachine machine in idleStateMachine)
            {
                if (machine) machine.SetNextState(new Idle());
            }
        }
    }
}
