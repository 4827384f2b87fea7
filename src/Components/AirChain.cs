using RoR2;
using UnityEngine;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Components
{
    // Tracks the strikes made in the air since the body last touched ground. It rides on the
    // body, so every state shares the count, and it resets whenever the body is grounded.
    public class AirChain : MonoBehaviour
    {
        public int hits;
        public bool spent;
        private float struck = float.NegativeInfinity;

        private CharacterMotor motor;

        public static AirChain Get(GameObject body)
        {
            AirChain chain = body.GetComponent<AirChain>();
            // Get-or-add, so each body holds one chain shared by all states.
            return chain ? chain : body.AddComponent<AirChain>();
        }

        public void Struck()
        {
            struck = Time.fixedTime;
        }

        /// <summary>
        /// This is true within the given seconds of the last Struck. It is never true after a
        /// reset, since the time is -infinity.
        /// </summary>
        public bool Striking(float seconds)
        {
            return Time.fixedTime - struck <= seconds;
        }

        public static bool LookingDown(Vector3 aim, float degrees)
        {
            // With 35 degrees, the aim counts as looking down when its normalized y is at most
            // about -0.57. A zero vector never counts.
            return aim.sqrMagnitude > 0.0001f && aim.normalized.y <= -Mathf.Sin(degrees * Mathf.Deg2Rad);
        }

        private void Awake()
        {
            motor = GetComponent<CharacterMotor>();
        }

        private void FixedUpdate()
        {
            if (motor && motor.isGrounded)
            {
                hits = 0;
                spent = false;
                struck = float.NegativeInfinity;
            }
        }
    }
}
