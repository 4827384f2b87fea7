/*
 * Turns each press of the primary skill into the attack that fits and hands control to it at once,
 * on the authority only. On the ground the combo step picks a Kusanagi swing or, from step 4 up,
 * ChidoriBladeThrust. In the air an AirChain on the body picks either a single dive, pushed into
 * the "Body" machine, or cycling AirKusanagi blows.
 */
using BepInEx.Configuration;
using EntityStates;
using R2API;
using RoR2;
using SasukeShippudenMod.Survivors.SasukeShippuden.Components;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.SkillStates
{
    public class SasukePrimary : BaseSkillState, RoR2.Skills.SteppedSkillDef.IStepSetter
    {
        /// <summary>
        /// Set through SetStep; steps 0 to 3 become the swing index.
        /// </summary>
        public int step = 0;
        public void SetStep(int i) { step = i; }

        public override void OnEnter()
        {
            base.OnEnter();

            if (!isAuthority) return;

            if (isGrounded)
            {
                // Sword swings, then the thrust on the last step.
                if (step >= 4) outer.SetNextState(new ChidoriBladeThrust());
                else outer.SetNextState(new Kusanagi { swingIndex = step });
                return;
            }

            // Looking down dives once per air chain; otherwise the air swings cycle.
            SasukeShippudenMod.Survivors.SasukeShippuden.Components.AirChain chain =
                SasukeShippudenMod.Survivors.SasukeShippuden.Components.AirChain.Get(gameObject);
            if (!chain.spent && SasukeShippudenMod.Survivors.SasukeShippuden.Components.AirChain.LookingDown(GetAimRay().direction, 35f))
            {
                // Marked spent before the dive, so later air presses in this chain skip it.
                chain.spent = true;
                EntityStateMachine main = EntityStateMachine.FindByCustomName(gameObject, "Body");
                if (main) main.SetInterruptState(new KusanagiDive(), InterruptPriority.Skill);
                // The dive runs on the Body machine, so this machine returns to its main state.
                outer.SetNextStateToMain();
                return;
            }
            // The blow is taken before hits counts up, so hits 0, 1, 2, 3 give blows 0, 1, 2, 0.
            outer.SetNextState(new AirKusanagi { blow = chain.hits % 3 });
            chain.hits++;
        }

        public override InterruptPriority GetMinimumInterruptPriority() { return InterruptPriority.Skill; }
        /// <summary>
        /// Written in the same order OnDeserialize reads it back.
        /// </summary>
        public override void OnSerialize(NetworkWriter writer) { base.OnSerialize(writer); writer.Write(step); }
        public override void OnDeserialize(NetworkReader reader) { base.OnDeserialize(reader); step = reader.ReadInt32(); }
    }
}
