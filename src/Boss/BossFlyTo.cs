/*
 * Flies the boss to destination in one eased move. OnEnter fixes the start point and a flight
 * time, FixedUpdate places the feet along the eased path each tick, and the authority returns to
 * the main state when the time is up. destination travels in the state's serialized data, so other
 * peers fly to the same point.
 */
using KinematicCharacterController;
using RoR2;
using SasukeShippudenMod.Survivors.SasukeShippuden.CursedSeal;
using UnityEngine;
using UnityEngine.Networking;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Boss
{
    // The flight to a point: facing where it is going, down at the landing spot.
    public class BossFlyTo : BossState
    {
        public Vector3 destination;

        Vector3 from;
        float duration;

        public override void OnEnter()
        {
            base.OnEnter();
            from = characterBody.footPosition;
            // Flight time is distance at 28 m/s, clamped to 0.6–3 s. For example, 56 m takes 2 s,
            // 10 m is raised to 0.6 s, and 140 m is cut to 3 s.
            duration = Mathf.Clamp(Vector3.Distance(from, destination) / 28f, 0.6f, 3f);
            Face(destination);
            Play("SealFlyFast", duration);
            Util.PlaySound(CursedSealSounds.flap, gameObject);
            if (isAuthority && characterMotor)
            {
                characterMotor.Motor.ForceUnground(0.2f);
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            PlaceFeet(Ease(from, destination, fixedAge / duration));
            if (isAuthority && fixedAge >= duration)
            {
                outer.SetNextStateToMain();
            }
        }

        public override void OnExit()
        {
            Release(0.25f);
            base.OnExit();
        }

        public override EntityStates.InterruptPriority GetMinimumInterruptPriority()
        {
            return EntityStates.InterruptPriority.Death;
        }

        public override void OnSerialize(NetworkWriter writer)
        {
            base.OnSerialize(writer);
            writer.Write(destination);
        }

        public override void OnDeserialize(NetworkReader reader)
        {
            base.OnDeserialize(reader);
            destination = reader.ReadVector3();
        }
    }
}
