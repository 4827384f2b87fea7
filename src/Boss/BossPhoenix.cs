using KinematicCharacterController;
using RoR2;
using SasukeShippudenMod.Modules;
using SasukeShippudenMod.Survivors.SasukeShippuden.CursedSeal;
using UnityEngine;
using UnityEngine.Networking;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Boss
{
    // The grenade: three fire balls thrown at the ground where the target stands, landing one
    // after another, each a burning blast where it lands.
    public class BossPhoenix : BossState
    {
        const float duration = 0.9f;
        const float release = 0.26923078f;

        bool thrown;

        public override void OnEnter()
        {
            base.OnEnter();
            CharacterBody target = TargetBody;
            if (target)
            {
                Face(target.corePosition);
            }
            Gesture("SealAirPhoenix", duration);
            StormVoice.Say(gameObject, SasukeVoiceLines.FormThrow, 0.5f, false);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            Hold();

            // 0.2423077 s is the release fraction times the duration (0.26923078 × 0.9).
            if (!thrown && fixedAge >= release * duration)
            {
                thrown = true;
                Util.PlaySound(CursedSealSounds.phoenixThrow, gameObject);
                Throw();
            }

            if (isAuthority && fixedAge >= duration)
            {
                outer.SetNextStateToMain();
            }
        }

        void Throw()
        {
            CharacterBody target = TargetBody;
            // Balls are only thrown on the server and only while there is a target; the throw
            // sound has already played either way.
            if (!NetworkServer.active || !target)
            {
                return;
            }
            // aimed at the ground under the target when the hand moves
            Vector3 ground = GroundUnder(target);
            Vector3 hand = characterBody.corePosition + Forward * 2f;

            // the first lands on the spot, the other two somewhere within 6 m of it
            for (int i = 0; i < 3; i++)
            {
                Vector2 offset = i == 0 ? Vector2.zero : UnityEngine.Random.insideUnitCircle * 6f;
                Vector3 spot = BossVfx.Ground(ground + new Vector3(offset.x, 0f, offset.y), 6f, 30f);
                // different flight times, so the three land one after another, 80 ms apart
                float flight = 1f + i * 0.08f;
                BossVfx.Fire(hand, spot, flight, 0.8f, 2f);
                // The boss is held for the delayed blast, so nothing goes off if it is gone before
                // the ball lands.
                CharacterBody owner = characterBody;
                // The blast waits for the same flight time given to the fire ball, so damage comes
                // as it lands: 1.0, 1.08 and 1.16 s.
                BossStrike.After(flight, () =>
                {
                    if (owner)
                    {
                        BossStrike.Blast(owner, spot, 3.5f, 2f, 600f, 300f, BossStrike.Burning(DamageTypeCombo.Generic), 1f);
                    }
                });
            }
        }

        public override EntityStates.InterruptPriority GetMinimumInterruptPriority()
        {
            return EntityStates.InterruptPriority.PrioritySkill;
        }
    }
}
