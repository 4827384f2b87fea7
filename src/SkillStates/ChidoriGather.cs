/*
 * Entry state of Chidori: cancels any combo, plays the start animation, effect, sound and voice
 * line, then after a short delay scaled by attack speed hands off to ChidoriRush.
 */
using EntityStates;
using UnityEngine;
using RoR2;
using SasukeShippudenMod.Survivors.SasukeShippuden.Components;
using SasukeShippudenMod.Survivors.SasukeShippuden.Nature;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.SkillStates
{
    public class ChidoriGather : BaseSkillState, IChidoriState
    {
        float duration;

        public override void OnEnter()
        {
            base.OnEnter();
            // At attack speed 2 this is 0.05 seconds, while the animation still gets at least 0.15
            // × 1.5 = 0.225.
            duration = 0.1f / attackSpeedStat;
            if (isAuthority) { SkillCancel.CancelCombo(gameObject); }
            BladeNature.Set(gameObject, false);
            PlayCrossfade(
                "FullBody, Override",
                "ChidoriStart",
                "Roll.playbackRate",
                Mathf.Max(duration, 0.15f) * 1.5f,
                0.04f);
            SasukeCast.Get(gameObject).Light(GetModelChildLocator(),
                SasukeAssets.chidoriPrefab, "ChidoriPoint");
            Util.PlaySound(SasukeSounds.bladeCrackle, gameObject);
            Modules.StormVoice.Say(gameObject, SasukeVoiceLines.Chidori, 1f, true);
            StartAimMode(duration + 1f, false);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (characterDirection)
            {
                characterDirection.moveVector = GetAimRay().direction;
            }
            if (!isAuthority) return;
            // Each authority tick keeps 80% of horizontal speed and caps falling speed at 1, so
            // the character nearly hovers while gathering.
            if (characterMotor)
            {
                Vector3 vel = characterMotor.velocity;
                characterMotor.velocity = new Vector3(
                    vel.x * 0.8f, Mathf.Max(vel.y, -1f), vel.z * 0.8f);
            }
            if (fixedAge >= duration)
            {
                outer.SetNextState(new ChidoriRush());
            }
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            // Only PrioritySkill or higher can interrupt this state.
            return InterruptPriority.PrioritySkill;
        }
    }
}
