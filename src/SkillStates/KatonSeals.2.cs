/*
 * Decides between the two fire breaths by how long the key is held. Letting go within 0.2 s leads
 * to the small fireball. Otherwise hand seals play for a span scaled by attack speed, and then the
 * great fireball follows. Only the authority reads input and changes state; seal animation and
 * buff start on every copy where the state runs, the buff only on the server.
 */
using EntityStates;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.SkillStates
{
    public class KatonSeals : BaseSkillState
    {
        //A tap breathes the small fireball, holding on through the seals
        //breathes the great fireball.

        private float tapTime => 0.2f;
        /// <summary>
        /// At attack speed 2 the seals take 0.125 s, so the great fireball starts at 0.2 + 0.125 =
        /// 0.325 s.
        /// </summary>
        private float sealsTime => 0.25f / attackSpeedStat;

        private bool sealing;

        public override void OnEnter()
        {
            base.OnEnter();
            StartAimMode(tapTime + sealsTime + 1.0f, false);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // Aim mode is renewed every tick, so the body keeps facing the aim for as long as the
            // state lasts.
            StartAimMode(0.5f, false);

            if (!sealing && fixedAge >= tapTime)
            {
                sealing = true;
                PlayCrossfade("FullBody, Override", "KatonSeals", "Roll.playbackRate", sealsTime, 0.06f);
                if (NetworkServer.active)
                {
                    characterBody.AddTimedBuff(SasukeBuffs.breathingBuff, sealsTime + 0.1f);
                }
            }

            if (!isAuthority)
            {
                return;
            }

            //Released before the seals start, the small fireball comes out.
            if (!sealing && !IsKeyDownAuthority())
            {
                outer.SetNextState(new KatonFireball());
                return;
            }

            if (sealing && fixedAge >= tapTime + sealsTime)
            {
                outer.SetNextState(new KatonGreatFireball());
            }
        }

        public override void OnExit()
        {
            // When the next state is a breath, its own crossfade takes over, so the seal pose is
            // cleared only when leaving to something else.
            if (sealing && !(outer.nextState is FireBreath))
            {
                PlayCrossfade("FullBody, Override", "BufferEmpty", 0.1f);
            }
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.PrioritySkill;
        }
    }
}
