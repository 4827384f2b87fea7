/*
 * Routes the stepped primary skill into the real attack state. It reads the combo step on the
 * ground and the air-chain data in the air, and only the authority chooses and sets the next
 * state. Grounded steps 0 to 3 become Kusanagi swings and step 4 or above becomes the blade
 * thrust. Airborne, a downward aim triggers one dive per chain through the Body state machine;
 * otherwise the aerial blows cycle.
 */
using EntityStates;
using RoR2;
using SasukeShippudenMod.Survivors.SasukeShippuden.Components;
using UnityEngine;
using UnityEngine.Networking;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.SkillStates
{
    public class SasukePrimary : BaseSkillState, RoR2.Skills.SteppedSkillDef.IStepSetter
    {
        public int step;

        public void SetStep(int i)
        {
            // The stepped skill definition calls this before OnEnter, so `step` holds the current
            // combo index when routing.
            step = i;
        }

        public override void OnEnter()
        {
            base.OnEnter();
            if (!isAuthority)
            {
                return;
            }

            if (isGrounded)
            {
                if (step >= 4)
                {
                    outer.SetNextState(new ChidoriBladeThrust());
                }
                else
                {
                    outer.SetNextState(new Kusanagi { swingIndex = step });
                }
            }
            else
            {
                //In the air a downward aim dives once per chain, otherwise the
                //aerial blows cycle through three steps.
                AirChain chain = AirChain.Get(gameObject);
                // `spent` blocks a second dive until something resets the chain.
                if (!chain.spent && AirChain.LookingDown(GetAimRay().direction, 35f))
                {
                    chain.spent = true;
                    EntityStateMachine body = EntityStateMachine.FindByCustomName(gameObject, "Body");
                    if (body)
                    {
                        // The dive is set on the Body machine, while this machine returns to main,
                        // so the dive runs as movement rather than as this skill's state.
                        body.SetInterruptState(new KusanagiDive(), InterruptPriority.Skill);
                    }
                    outer.SetNextStateToMain();
                }
                else
                {
                    // `hits` is read before it is incremented, so hits 0, 1, 2, 3 give blows 0, 1,
                    // 2, 0.
                    outer.SetNextState(new AirKusanagi { blow = chain.hits % 3 });
                    chain.hits++;
                }
            }
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Skill;
        }

        public override void OnSerialize(NetworkWriter writer)
        {
            base.OnSerialize(writer);
            // The step is sent so remote copies know which combo index this state was entered
            // with.
            writer.Write(step);
        }

        public override void OnDeserialize(NetworkReader reader)
        {
            base.OnDeserialize(reader);
            step = reader.ReadInt32();
        }
    }
}
