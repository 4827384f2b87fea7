/*
 * Charges the snake once on entry along the direction it was given, then, on the authority,
 * returns the machine to its main state after 0.2 s. Only the direction goes over the network, so
 * a copy rebuilt from received data starts without a snake and looks one up on the body with
 * MandaSnake.Of.
 */
using EntityStates;
using SasukeShippudenMod.Survivors.SasukeShippuden;
using UnityEngine;
using UnityEngine.Networking;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.SkillStates
{
    // Launches the summoned snake in the given direction, then returns to the main state.
    public class MandaRelease : BaseSkillState
    {
        public Vector3 direction;
        public MandaSnake snake;

        public override void OnEnter()
        {
            base.OnEnter();
            // Set when KuchiyoseManda creates this state; null on copies rebuilt from network
            // data, because OnSerialize does not write it.
            if (!this.snake)
            {
                this.snake = MandaSnake.Of(base.gameObject);
            }
            if (this.snake)
            {
                this.snake.Charge(this.direction);
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (base.isAuthority && base.fixedAge >= MandaRelease.duration)
            {
                this.outer.SetNextStateToMain();
            }
        }

        /// <summary>
        /// States of Skill priority or above may replace this short window.
        /// </summary>
        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Skill;
        }

        public override void OnSerialize(NetworkWriter writer)
        {
            base.OnSerialize(writer);
            // Must mirror OnDeserialize: one Vector3, written and read in the same order.
            writer.Write(this.direction);
        }

        public override void OnDeserialize(NetworkReader reader)
        {
            base.OnDeserialize(reader);
            this.direction = reader.ReadVector3();
        }

        private const float duration = 0.2f;
    }
}
