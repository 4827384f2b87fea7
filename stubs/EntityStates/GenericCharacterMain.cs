// Stand-in for the game's EntityStates's EntityStates.GenericCharacterMain: the members the mod calls, not the real library.
using RoR2;
using UnityEngine;

namespace EntityStates
{
    /// <summary>
    /// The usual main state of a body. Each fixed step it reads the input bank, moves the body
    /// (HandleMovements, which ends with ProcessJump) and fires the skills whose buttons are down.
    /// </summary>
    public partial class GenericCharacterMain : BaseCharacterMain
    {
        public bool jumpInputReceived;
        public Vector3 moveVector;
        protected bool sprintInputReceived;
        protected Vector3 aimDirection = Vector3.forward;

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            GatherInputs();
            HandleMovements();
            PerformInputs();
        }

        protected virtual void GatherInputs()
        {
            if (!hasInputBank) return;
            moveVector = inputBank.moveVector;
            aimDirection = inputBank.aimDirection;
            jumpInputReceived |= inputBank.jump.justPressed;
            sprintInputReceived |= inputBank.sprint.down;
        }

        // Walks along the move vector and faces it; the aim turns the body while it aims.
        public virtual void HandleMovements()
        {
            if (hasCharacterMotor) characterMotor.moveDirection = moveVector;
            if (hasCharacterDirection)
            {
                characterDirection.moveVector = hasCharacterBody && characterBody.shouldAim ? aimDirection : moveVector;
            }
            if (hasCharacterBody) characterBody.isSprinting = sprintInputReceived && moveVector != Vector3.zero;
            ProcessJump();
        }

        // A jump on the ground or with air jumps left: the body's jump power upward.
        public virtual void ProcessJump()
        {
            if (!hasCharacterMotor || !jumpInputReceived || !hasCharacterBody) return;
            if (characterMotor.jumpCount >= characterBody.maxJumpCount) return;
            Vector3 velocity = characterMotor.velocity;
            velocity.y = characterBody.jumpPower;
            characterMotor.velocity = velocity;
            characterMotor.Motor.ForceUnground();
            characterMotor.jumpCount++;
        }

        protected virtual void PerformInputs()
        {
            if (hasSkillLocator && hasInputBank)
            {
                HandleSkill(skillLocator.primary, ref inputBank.skill1);
                HandleSkill(skillLocator.secondary, ref inputBank.skill2);
                HandleSkill(skillLocator.utility, ref inputBank.skill3);
                HandleSkill(skillLocator.special, ref inputBank.skill4);
            }
            jumpInputReceived = false;
            sprintInputReceived = false;
        }

        private static void HandleSkill(GenericSkill skill, ref InputBankTest.ButtonState button)
        {
            if (button.down && skill && (!skill.mustKeyPress || !button.hasPressBeenClaimed) && skill.ExecuteIfReady())
            {
                button.hasPressBeenClaimed = true;
            }
        }
    }
}
