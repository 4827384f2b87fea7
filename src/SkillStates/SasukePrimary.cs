/*
 * Picks the primary attack's follow-up state, on the authority only. On the ground the combo step
 * picks a Kusanagi swing, or a Chidori thrust from step 4 on. In the air, looking down starts a
 * one-time dive on the Body state machine; otherwise air swings cycle through three blows. The
 * step is written to and read from the network with the state.
 */
using UnityEngine;
using UnityEngine.Networking;
using EntityStates;
using RoR2;
using RoR2.Skills;
using SasukeShippudenMod.Survivors.SasukeShippuden.Components;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.SkillStates
{
    public class SasukePrimary : BaseSkillState, SteppedSkillDef.IStepSetter
    {
        /// <summary>
        /// Combo index handed in through SetStep.
        /// </summary>
        public int step = 0;
        public void SetStep(int i)
        {
            step = i;
        }

        public override void OnEnter()
        {
            base.OnEnter();
            // Only the authority picks the next state.
            if (!isAuthority)
                return;
            if (base.isGrounded)
            {
                if (step >= 4)
                    outer.SetNextState(new ChidoriBladeThrust());
                else
                    outer.SetNextState(new Kusanagi
                    {
                        swingIndex = step
                    });
            }
            else
            {
                AirChain air = AirChain.Get(gameObject);
                // The dive is allowed only while air.spent is false; setting it blocks further
                // dives.
                if (!air.spent && AirChain.LookingDown(GetAimRay().direction, 35f))
                {
                    air.spent = true;
                    EntityStateMachine body = EntityStateMachine.FindByCustomName(gameObject, "Body");
                    if (body)
                        body.SetInterruptState(new KusanagiDive(), InterruptPriority.Skill);
                    outer.SetNextStateToMain();
                    return;
                }
                // blow cycles 0, 1, 2 as air.hits counts up.
                outer.SetNextState(new AirKusanagi
                {
                    blow = air.hits % 3
                });
                air.hits++;
            }
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Skill;
        }

        public override void OnSerialize(NetworkWriter writer)
        {
            base.OnSerialize(writer);
            writer.Write(step);
        }

        public override void OnDeserialize(NetworkReader reader)
        {
            base.OnDeserialize(reader);
            step = reader.ReadInt32();
        }
    }
}
