/*
 * A flying main state that steers the boss toward a hover point near the brain's target.
 * HandleMovements runs only on the authority. It picks a point at most 6.5 units out from the
 * target's ground and 1.5 above it, circling while close, and eases velocity toward it.
 * FixedUpdate measures actual speed from the change in transform position and switches a
 * fast-flight override animation on and off, with a gap between the two thresholds.
 */
using EntityStates;
using KinematicCharacterController;
using RoR2;
using RoR2.HudOverlay;
using SasukeShippudenMod.Modules;
using UnityEngine;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Boss
{
    public class BossSealMain : GenericCharacterMain
    {
        private const float acceleration = 45f;

        private SasukeBossBrain brain;
        /// <summary>
        /// A random -1 or 1, fixed for each entry, that sets which way the hover point circles the
        /// target.
        /// </summary>
        private float orbitSide;
        private bool fast;
        private Vector3 lastPosition;
        private float speed;

        public override void OnEnter()
        {
            base.OnEnter();
            brain = GetComponent<SasukeBossBrain>();
            orbitSide = Random.value < 0.5f ? -1f : 1f;
            lastPosition = transform.position;
            if (isAuthority && characterMotor) characterMotor.Motor.ForceUnground(0.2f);
        }

        public override void HandleMovements()
        {
            if (!isAuthority || !characterMotor) return;
            CharacterBody pursued = brain ? brain.Target : null;
            float dt = Time.fixedDeltaTime;
            Vector3 current = characterMotor.velocity;
            Vector3 wanted = Vector3.zero;
            if (pursued)
            {
                Vector3 ground = GroundOf(pursued);
                Vector3 inward = BossStrike.Flat(characterBody.footPosition - ground);
                float distance = inward.magnitude;
                // Under 0.5 units of horizontal offset, the opposite of the facing direction is
                // used so the direction is never near zero.
                inward = distance > 0.5f ? inward / distance : -BossStrike.Flat(transform.forward).normalized;
                float goal = 10f * orbitSide;
                // Within 8.5 units the direction turns by 5 degrees per tick (goal * 0.5), so the
                // hover point keeps orbiting the target.
                if (distance < 8.5f) inward = Quaternion.AngleAxis(goal * 0.5f, Vector3.up) * inward;
                // If the target is 20 units away the point is 6.5 units from it; if it is 4 units
                // away the point stays at 4 units.
                Vector3 at = ground + inward * Mathf.Min(distance, 6.5f) + Vector3.up * 1.5f;
                Vector3 toward = at - characterBody.footPosition;
                float away = toward.magnitude;
                // Speed is capped by moveSpeed and by twice the remaining distance, so the boss
                // slows as it arrives. Within 0.3 units the wanted velocity stays zero.
                if (away > 0.3f) wanted = toward / away * Mathf.Min(characterBody.moveSpeed, away * 2f);
                Vector3 look = BossStrike.Flat(pursued.corePosition - transform.position);
                if (characterDirection && look.sqrMagnitude > 0.01f) characterDirection.forward = look.normalized;
            }
            characterMotor.moveDirection = Vector3.zero;
            // Velocity changes by at most 45 units/s per second; with a 0.02 s step that is 0.9
            // units/s per tick.
            characterMotor.velocity = Vector3.MoveTowards(current, wanted, acceleration * dt);
            // Ungrounds the body when it needs to rise, so the ground snap does not hold it down.
            if (characterMotor.isGrounded && wanted.y > 0f) characterMotor.Motor.ForceUnground(0.1f);
        }

        private static Vector3 GroundOf(CharacterBody of)
        {
            // Casts down up to 200 units from 0.5 above the target's feet against world geometry.
            // If nothing is hit, it falls back to the feet.
            RaycastHit hit;
            if (Physics.Raycast(of.footPosition + Vector3.up * 0.5f, Vector3.down, out hit,
                200f, LayerIndex.world.mask, QueryTriggerInteraction.Ignore))
                return hit.point;
            return of.footPosition;
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            float dt = Time.fixedDeltaTime;
            Vector3 at = transform.position;
            // A moving average with 0.2 weight per tick. It is measured from actual displacement,
            // so it includes motion from any source.
            speed = Mathf.Lerp(speed, (at - lastPosition).magnitude / dt, 0.2f);
            lastPosition = at;
            // Fast flight starts above 12 and stops below 7, so the animation does not flicker
            // near a single threshold.
            if (!fast && speed > 12f)
            {
                fast = true;
                PlayCrossfade("FullBody, Override",
                    SasukeAnimator.Resolve(GetModelAnimator(), "FullBody, Override", "SealFlyFast", "BufferEmpty"),
                    0.2f);
            }
            else if (fast && speed < 7f)
            {
                fast = false;
                PlayCrossfade("FullBody, Override",
                    "BufferEmpty", 0.3f);
            }
        }

        public override void OnExit()
        {
            // Clears the override layer only when the fast animation was playing.
            if (fast) PlayCrossfade("FullBody, Override",
                "BufferEmpty", 0.1f);
            base.OnExit();
        }
    }
}
