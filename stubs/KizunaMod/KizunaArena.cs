// Stand-in for the KizunaMod framework's KizunaArena: the rival fight's floor and river, not the real framework.
using System;
using RoR2;
using UnityEngine;

namespace KizunaMod
{
    /// <summary>
    /// The place a rival fight is held: a floor disc around its centre above a river. current is
    /// the arena in use, or null outside one.
    /// </summary>
    public partial class KizunaArena
    {
        public static KizunaArena current { get; set; }

        public Vector3 center;
        public float radius;
        /// <summary>The river's surface.</summary>
        public float riverY;
        /// <summary>True where a spot is covered from strikes from the sky; may be null.</summary>
        public Func<Vector3, bool> sheltered;

        // Visual only: when the last tremble ends.
        private float trembleUntil;

        /// <summary>On the floor disc, or within margin of its edge, and not below it.</summary>
        public bool OnFloor(Vector3 position, float margin)
        {
            Vector3 flat = position - center;
            flat.y = 0f;
            return flat.sqrMagnitude <= (radius + margin) * (radius + margin) && position.y >= center.y - margin;
        }

        public void Tremble(float duration)
        {
            trembleUntil = Mathf.Max(trembleUntil, Time.time + duration);
        }

        /// <summary>Launches a body on its motor so it comes down on the spot; a body without one is moved there.</summary>
        public void Throw(CharacterBody body, Vector3 spot)
        {
            const float flight = 1.2f;
            CharacterMotor motor = body.characterMotor;
            if (!motor)
            {
                TeleportHelper.TeleportBody(body, spot);
                return;
            }
            motor.Motor.ForceUnground(0.2f);
            // No air control brakes the flight, so it comes down on the spot.
            motor.disableAirControlUntilCollision = true;
            motor.velocity = (spot - body.footPosition) / flight - Physics.gravity * (0.5f * flight);
        }
    }
}
