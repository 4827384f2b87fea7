// Stand-in for the game (RoR2)'s RoR2.CharacterMotor: the members the mod calls, not the real library.
using UnityEngine;
using RoR2;
using KinematicCharacterController;

namespace RoR2
{
    /// <summary>
    /// Moves its body each fixed step: the walk (moveDirection × the body's move speed, reached
    /// at the body's acceleration, scaled by airControl in the air), gravity while airborne unless
    /// an anti-gravity granter is channelled, velocity, and rootMotion added once. The ground is
    /// flat at y = 0: feet at or below it stand there, unless the KCC motor was forced to unground.
    /// </summary>
    public partial class CharacterMotor : global::KinematicCharacterController.BaseCharacterController
    {
        public float airControl = 0.25f;
        public float mass = 100f;
        public Vector3 rootMotion;
        public Vector3 velocity;
        public int jumpCount;
        public bool disableAirControlUntilCollision;

        private CharacterBody body;

        public float capsuleRadius => Motor.CurrentCapsuleRadius;
        public float capsuleHeight => Motor.CurrentCapsuleHeight;
        public CharacterGravityParameters gravityParameters { get; set; }
        public bool isGrounded { get; set; }
        public Vector3 moveDirection { get; set; }

        // velocity += force / mass; an upward push lifts the body off the ground.
        public void ApplyForce(Vector3 force, bool alwaysApply = false, bool disableAirControlUntilCollision = false)
        {
            velocity += force / Mathf.Max(mass, 1f);
            if (force.y > 0f) Motor.ForceUnground();
            if (disableAirControlUntilCollision) this.disableAirControlUntilCollision = true;
        }

        private void FixedUpdate()
        {
            float dt = Time.fixedDeltaTime;
            if (!body) body = GetComponent<CharacterBody>();
            float speed = body ? body.moveSpeed : 0f;
            float accel = body ? body.acceleration : 80f;
            float control = isGrounded ? 1f : (disableAirControlUntilCollision ? 0f : airControl);

            Vector3 flat = new Vector3(velocity.x, 0f, velocity.z);
            Vector3 wanted = moveDirection * speed;
            wanted.y = 0f;
            flat = Vector3.MoveTowards(flat, wanted, accel * control * dt);
            velocity.x = flat.x;
            velocity.z = flat.z;

            bool floating = gravityParameters.channeledAntiGravityGranterCount > 0;
            if (!isGrounded && !floating) velocity += Physics.gravity * dt;

            Vector3 position = transform.position + velocity * dt + rootMotion;
            rootMotion = Vector3.zero;
            float feet = position.y - capsuleHeight * 0.5f;
            bool landed = feet <= 0.01f && velocity.y <= 0f && !Motor.MustUnground();
            if (landed)
            {
                if (feet < 0f) position.y -= feet;
                velocity.y = 0f;
                if (!isGrounded) jumpCount = 0;
                disableAirControlUntilCollision = false;
            }
            isGrounded = landed;
            transform.position = position;
        }
    }
}
