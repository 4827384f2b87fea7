// Stand-in for the game (RoR2)'s RoR2.CharacterMotor: the members the mod calls, not the real library.
using UnityEngine;
using RoR2;
using KinematicCharacterController;

namespace RoR2
{
    /// <summary>
    /// Moves its body each fixed step: the walk (moveDirection × the body's move speed, reached
    /// at the body's acceleration, scaled by airControl in the air), gravity while airborne unless
    /// an anti-gravity granter is channelled, velocity, and rootMotion added once. The move is
    /// blocked by other living bodies' capsules and the world's colliders: the capsule is pushed
    /// back out of them and loses its velocity into them. The ground is flat at y = 0: feet at or
    /// below it stand there, as on any other surface that holds them up, unless the KCC motor was
    /// forced to unground.
    /// </summary>
    public partial class CharacterMotor : global::KinematicCharacterController.BaseCharacterController
    {
        public float airControl = 0.25f;
        public float mass = 100f;
        public Vector3 rootMotion;
        public Vector3 velocity;
        internal int jumpCount;
        internal bool disableAirControlUntilCollision;

        private CharacterBody body;

        public float capsuleRadius => Motor.CurrentCapsuleRadius;
        internal float capsuleHeight => Motor.CurrentCapsuleHeight;
        public CharacterGravityParameters gravityParameters { get; set; }
        public bool isGrounded { get; set; }
        public Vector3 moveDirection { get; set; }

        // velocity += force / mass; an upward push lifts the body off the ground.
        internal void ApplyForce(Vector3 force, bool alwaysApply = false, bool disableAirControlUntilCollision = false)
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

            Vector3 move = velocity * dt + rootMotion;
            rootMotion = Vector3.zero;
            // Standing on something above the ground, he is pressed onto it to feel it still there.
            if (isGrounded && transform.position.y - capsuleHeight * 0.5f > 0.01f) move.y -= 0.02f;
            bool held = false;
            Vector3 position = move == Vector3.zero ? transform.position : Slide(transform.position, move, ref held);
            float feet = position.y - capsuleHeight * 0.5f;
            bool landed = (feet <= 0.01f || held) && velocity.y <= 0f && !Motor.MustUnground();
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

        // The move in steps of at most half the radius, the capsule pushed back out of what it
        // sinks into after each; held is set when something pushes it up (a floor).
        private Vector3 Slide(Vector3 position, Vector3 move, ref bool held)
        {
            float radius = capsuleRadius;
            Vector3 half = Vector3.up * Mathf.Max(0f, capsuleHeight * 0.5f - radius);
            int steps = Mathf.Max(1, Mathf.CeilToInt(move.magnitude / (radius * 0.5f)));
            for (int i = 0; i < steps; i++)
            {
                position += move / steps;
                foreach (Collider c in Physics.OverlapCapsule(position - half, position + half, radius, LayerIndex.world.mask | LayerIndex.body.mask, QueryTriggerInteraction.Ignore))
                {
                    if (!Blocks(c) || !Physics.Penetration(position - half, position + half, radius, c, out Vector3 way, out float depth)) continue;
                    position += way * depth;
                    float into = Vector3.Dot(velocity, way);
                    if (into < 0f) velocity -= way * into;
                    if (way.y >= 0.7f) held = true;
                }
            }
            return position;
        }

        // The world's colliders (the flat ground is kept apart) and other living bodies' capsules.
        private bool Blocks(Collider c)
        {
            if (c == Physics.ground || c.transform.IsChildOf(transform)) return false;
            if (c.gameObject.layer == LayerIndex.world.intVal) return true;
            HealthComponent health = c.GetComponent<HealthComponent>();
            return health && health.alive;
        }
    }
}
