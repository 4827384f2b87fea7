using EntityStates;
using SasukeShippudenMod.Modules;
using SasukeShippudenMod.Survivors.SasukeShippuden.Components;
using UnityEngine.Networking;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.SkillStates
{
    /// <summary>
    /// Katon primary: Sasuke's hands run through the hand seals before the fire leaves.
    ///
    /// A quick tap throws the small fireball; holding through the seals commits to the
    /// Great Fireball Jutsu.
    /// </summary>
    public class KatonSeals : BaseSkillState
    {
        private bool sealing;

        /// <summary>Time spent at the hand pose before the release is even offered.</summary>
        private float tapTime => 0.2f;

        /// <summary>Time spent on the seals themselves, scaled by attack speed.</summary>
        private float sealsTime => 0.25f / attackSpeedStat;

        public override void OnEnter()
        {
            base.OnEnter();
            // Aim is held through the pose plus a second.
            StartAimMode(tapTime + sealsTime + 1f);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            StartAimMode(0.5f);

            // This runs on every instance, so the seals play everywhere; the buff is added only on
            // the server.
            if (!sealing && fixedAge >= tapTime)
            {
                sealing = true;
                // The clip is fitted to sealsTime: 0.25s at attack speed 1, 0.125s at 2.
                PlayCrossfade("FullBody, Override", "KatonSeals", "Roll.playbackRate",
                    sealsTime, 0.06f);

                if (NetworkServer.active)
                {
                    characterBody.AddTimedBuff(SasukeBuffs.breathingBuff, sealsTime + 0.1f);
                }
            }

            if (!isAuthority)
            {
                return;
            }

            // Released before the seals start - a tap.
            if (!sealing && !IsKeyDownAuthority())
            {
                outer.SetNextState(new KatonFireball());
                return;
            }

            // Still held through the whole pose - the Great Fireball Jutsu.
            if (sealing && fixedAge >= tapTime + sealsTime)
            {
                outer.SetNextState(new KatonGreatFireball());
            }
        }

        public override void OnExit()
        {
            // Replacing the seals with the throw is the point, but with no throw on the way
            // the hands must not be left holding the seals.
            if (sealing && !(outer.nextState is FireBreath))
            {
                PlayCrossfade("FullBody, Override", "BufferEmpty", 0.1f);
            }

            base.OnExit();
        }

        public override EntityStates.InterruptPriority GetMinimumInterruptPriority()
        {
            return EntityStates.InterruptPriority.PrioritySkill;
        }
    }
}
