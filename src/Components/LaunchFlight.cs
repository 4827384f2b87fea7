/*
 * Lifts fall damage and can lower air control for one airborne stretch, then undoes both. Begin
 * adds the component or reuses the one already there, restarts its clock and air flag, and sets
 * the fall-damage flag. FixedUpdate ends the component after the body has left the ground and
 * landed again, or when the time cap runs out. OnDestroy puts back the air control read in Awake.
 * It also clears the fall-damage flag, except while the Cursed Seal holds the body transformed,
 * because CursedSealWings keeps that flag set for the whole transformation.
 */
using RoR2;
using SasukeShippudenMod.Survivors.SasukeShippuden.CursedSeal;
using UnityEngine;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Components
{
    // While a jutsu carries the body through the air: no fall damage and, unless asked to
    // keep it, reduced air control. Goes once the body lands again or after a while.
    public class LaunchFlight : MonoBehaviour
    {
        public const float airControl = 0.1f;

        private const float maxDuration = 6f;
        private const float minAirTime = 0.2f;

        private CharacterBody body;
        private CharacterMotor motor;
        private float normalAirControl;
        private float age;
        private bool airborne;

        public static void Begin(CharacterBody body, bool keepControl = false)
        {
            if (!body)
            {
                return;
            }

            // AddComponent runs Awake at once, so a new component has its motor and its saved air
            // control before the lines below use them. A reused component keeps the value it saved
            // the first time, so calling Begin again never saves the lowered value.
            LaunchFlight flight = body.GetComponent<LaunchFlight>();
            if (!flight)
            {
                flight = body.gameObject.AddComponent<LaunchFlight>();
            }

            // Resetting here gives each new launch its full time window, even if an earlier launch
            // is still running.
            flight.age = 0f;
            flight.airborne = false;
            body.bodyFlags |= CharacterBody.BodyFlags.IgnoreFallDamage;

            if (flight.motor && !keepControl)
            {
                flight.motor.airControl = airControl;
            }
        }

        private void Awake()
        {
            body = GetComponent<CharacterBody>();
            motor = GetComponent<CharacterMotor>();

            if (motor)
            {
                normalAirControl = motor.airControl;
            }
        }

        private void FixedUpdate()
        {
            age += Time.fixedDeltaTime;

            if (motor && !motor.isGrounded)
            {
                airborne = true;
            }

            // Landing counts only after the body has been seen off the ground, so a launch that
            // starts on the ground does not end on its first step. Example: the body leaves the
            // ground at once and lands at 1.1 s, so the component is removed. If the body never
            // leaves the ground, it ends at 6 s.
            if ((airborne && motor && motor.isGrounded && age > minAirTime) || age > maxDuration)
            {
                UnityEngine.Object.Destroy(this);
            }
        }

        private void OnDestroy()
        {
            if (body && !CursedSealContent.IsTransformed(body))
            {
                body.bodyFlags &= ~CharacterBody.BodyFlags.IgnoreFallDamage;
            }

            if (motor)
            {
                motor.airControl = normalAirControl;
            }
        }
    }
}
