// Stand-in for the game (RoR2)'s RoR2.EntityStateMachine: the members the mod calls, not the real library.
using System;
using EntityStates;
using UnityEngine;

namespace RoR2
{
    /// <summary>
    /// Runs one EntityState at a time on its object. Start enters initialStateType; each
    /// FixedUpdate first moves to a pending next state (old OnExit, then new OnEnter), then runs
    /// the state's FixedUpdate; Update runs the state's Update. A body has several machines told
    /// apart by customName ("Body", "Weapon").
    /// </summary>
    public partial class EntityStateMachine : MonoBehaviour
    {
        public string customName;
        public SerializableEntityStateType initialStateType;
        public SerializableEntityStateType mainStateType;

        public EntityState state { get; private set; }
        public EntityState nextState { get; private set; }

        private void Awake()
        {
            // A state set on this machine before Awake is kept; one carried over from the prefab
            // this machine was cloned from is not.
            if (state == null || state.outer != this)
            {
                state = new Uninitialized();
                state.outer = this;
            }
            if (nextState != null && nextState.outer != this) nextState = null;
        }

        private void Start()
        {
            if (state is Uninitialized && nextState == null && initialStateType.stateType != null)
            {
                SetState(InstantiateState(initialStateType));
            }
        }

        private void FixedUpdate()
        {
            if (nextState != null) SetState(nextState);
            state?.FixedUpdate();
        }

        private void Update()
        {
            state?.Update();
        }

        private void OnDestroy()
        {
            state?.OnExit();
            state = null;
        }

        // Leaves the current state and enters newState now.
        public void SetState(EntityState newState)
        {
            if (newState == null) return;
            nextState = null;
            newState.outer = this;
            state?.OnExit();
            state = newState;
            state.OnEnter();
        }

        // The state is entered at the start of the next fixed step.
        public void SetNextState(EntityState newNextState)
        {
            if (newNextState == null) return;
            newNextState.outer = this;
            nextState = newNextState;
        }

        public void SetNextStateToMain()
        {
            SetNextState(InstantiateState(mainStateType));
        }

        // Only if the current (or pending) state allows an interrupt of this priority.
        internal bool CanInterruptState(InterruptPriority interruptPriority)
        {
            EntityState current = nextState ?? state;
            return current == null || current.GetMinimumInterruptPriority() <= interruptPriority;
        }

        public bool SetInterruptState(EntityState newNextState, InterruptPriority interruptPriority)
        {
            if (!CanInterruptState(interruptPriority)) return false;
            SetNextState(newNextState);
            return true;
        }

        public bool HasPendingState() => nextState != null;

        public bool IsInMainState() => state != null && mainStateType.stateType != null && state.GetType() == mainStateType.stateType;

        internal static EntityState InstantiateState(SerializableEntityStateType stateType)
        {
            Type type = stateType.stateType;
            return type != null ? (EntityState)Activator.CreateInstance(type) : null;
        }

        public static EntityStateMachine FindByCustomName(GameObject gameObject, string customName)
        {
            if (!gameObject) return null;
            foreach (EntityStateMachine machine in gameObject.GetComponents<EntityStateMachine>())
            {
                if (machine.customName == customName) return machine;
            }
            return null;
        }
    }
}
