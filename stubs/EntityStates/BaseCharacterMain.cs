// Stand-in for the game's EntityStates's EntityStates.BaseCharacterMain: the members the mod calls, not the real library.
using RoR2;
using UnityEngine;

namespace EntityStates
{
    /// <summary>
    /// A body's main state: which of motor, direction and input bank the body has, the model's
    /// animator, and the body's velocity measured from its movement each fixed step.
    /// </summary>
    public partial class BaseCharacterMain : BaseState
    {
        public bool hasCharacterMotor { get; private set; }
        public bool hasCharacterDirection { get; private set; }
        public bool hasInputBank { get; private set; }
        internal bool hasCharacterBody { get; private set; }
        internal bool hasSkillLocator { get; private set; }
        public Animator modelAnimator { get; private set; }
        public Vector3 estimatedVelocity { get; private set; }

        private Vector3 previousPosition;

        public override void OnEnter()
        {
            base.OnEnter();
            hasCharacterMotor = characterMotor;
            hasCharacterDirection = characterDirection;
            hasInputBank = inputBank;
            hasCharacterBody = characterBody;
            hasSkillLocator = skillLocator;
            modelAnimator = GetModelAnimator();
            previousPosition = transform.position;
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            Vector3 position = transform.position;
            if (Time.fixedDeltaTime > 0f) estimatedVelocity = (position - previousPosition) / Time.fixedDeltaTime;
            previousPosition = position;
        }
    }
}
