using EntityStates;
using RoR2;
using SasukeShippudenMod.Forms;
using SasukeShippudenMod.Survivors.SasukeShippuden.Components;
using UnityEngine;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.SkillStates
{
    public class SasukeShippudenMain : GenericCharacterMain
    {
        // Wall technique: chakra holds Sasuke's feet to a wall and he climbs. The climb runs on
        // its own override layer above the body's base animation.
        private const float chestHeight = 1.2f;        // Height above the feet at which walls are probed
        private const float shinHeight = 0.35f;        // Lower probe used when leaving a wall at its top
        private const float maxWallNormalUp = 0.6f;     // Most a surface may lean before Sasuke will not stick to it
        /// <summary>
        /// Wall speed eases toward the target at this rate, e.g. reaching 9 m/s from rest takes
        /// about 0.1 s.
        /// </summary>
        private const float wallAcceleration = 90f;    // m/s^2 toward the run velocity
        private const float wallTurnRate = 12f;        // Rate at which the wall direction is re-aimed
        internal const float stickSpeed = 1f;          // m/s pressing him into the wall
        /// <summary>
        /// Below this wall speed the hang pose is used rather than the run.
        /// </summary>
        private const float stillSpeed = 0.5f;
        private const float ledgeForwardCoefficient = 0.5f;   // Forward speed over the ledge per unit of move speed
        private const float headingTurnRate = 720f;    // deg/s at which the run animation's blend is slewed
        private const float aimAlongWall = 0.35f;      // Aim along the wall at least this far to pose a run
        private const float remoteStickSpeed = 2f;     // Fall speed a remote body may have when it first sticks
        private const float remoteFallMargin = 1.5f;   // How far past the climb speed a remote body must be falling before let go

        private const string wallLayer = "Wall, Override";
        private const string runState = "WallRun";
        private const string hangState = "WallHang";
        private const string wallRunRate = "WallRun.playbackRate";
        private const string wallHeadingParameter = "WallHeading";
        private const string releaseState = "BufferEmpty";

        /// <summary>
        /// gravityOff is tracked on its own so the anti-gravity count is given back exactly once.
        /// </summary>
        private bool climbing, gravityOff;
        private Vector3 intoWall;      // Horizontal, pointing from Sasuke into the wall
        private Vector3 wallVelocity;  // Where he is currently running on the wall
        private float heading;         // Blend toward the run: zero straight up, sign is side
        private float targetHeading;   // Where the movement wished to be this frame
        private bool snapHeading;      // The blend begins where the movement does

        private string wallAnimation;
        /// <summary>
        /// 0 means not yet checked, -1 absent, 1 present.
        /// </summary>
        private int headingParameterFound;

        // The wall direction handed over through SasukeCast when the previous main state ended
        // mid-climb; used for the first frame only.
        private Vector3 resumeWall;

        // ---------------------------------------------------------------------
        // Flight while the form is shown: sprinting dashes along the aim, holding jump hovers,
        // otherwise a slowed fall.
        // ---------------------------------------------------------------------

        private bool flying, hovering;
        /// <summary>
        /// Restored in StopFlight; flight zeroes air control while it is active.
        /// </summary>
        private float normalAirControl;
        private bool flyingFast;

        private string flightLoop;

        // Velocity measured from a remote body's displacement, since its motor velocity is not synced.
        private Vector3 remotePosition, remoteVelocity;
        private bool remoteMeasured;

        public override void OnEnter()
        {
            base.OnEnter();

            SasukeCast cast = GetComponent<SasukeCast>();
            if (cast)
            {
                // The handed-over wall is spent whether or not it is used.
                if (isAuthority) resumeWall = cast.wallInto;
                // Cleared on every machine, but only the authority reads it, because only the
                // authority drives the climb.
                cast.wallInto = Vector3.zero;
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            bool winged = FormController.Shown(characterBody);
            if (isAuthority)
            {
                // Stopping here also returns the anti-gravity count taken by the climb before
                // flight takes its own.
                if (winged) StopClimbing();     // Flying and climbing are exclusive
                else UpdateClimbing();
                UpdateFlight(winged);
            }
            else
            {
                // A remote body only poses: it never writes motor velocity.
                MeasureRemoteVelocity();
                UpdateRemoteClimbing(winged);
            }

            // Runs on both sides so a remote body faces the wall it is posed against.
            if (climbing) FaceWall();

            UpdateWallAnimation();
            UpdateFastFlight(winged);
        }

        public override void Update()
        {
            base.Update();
            if (climbing) FaceWall();
            TurnOnWall();
        }

        public override void OnExit()
        {
            // Handed to the next main state so it can resume the climb.
            if (climbing && isAuthority)
                SasukeCast.Get(gameObject).wallInto = intoWall;

            // Must run before leaving, or the anti-gravity count and the zeroed turn speed would
            // outlive the state.
            StopClimbing();
            // With climbing now false this releases the wall layer back to the empty state.
            UpdateWallAnimation();

            StopFlight();
            SetFastFlight(false);
            SetFlightLoop(null);
            base.OnExit();
        }

        public override void ProcessJump()
        {
            // A jump pressed in the air against a wall is used to climb, not to air-jump.
            if (hasCharacterMotor && jumpInputReceived && !base.characterMotor.isGrounded &&
                !FormController.Shown(characterBody) && FindWall(chestHeight, WallDirection(), out _))
            {
                // Consuming the input keeps the base state from spending an air jump while he
                // sticks.
                jumpInputReceived = false;
                return;
            }

            base.ProcessJump();
        }

        private void UpdateClimbing()
        {
            if (!hasCharacterMotor || !hasInputBank)
            {
                StopClimbing();
                return;
            }

            // He climbs while jump is held in the air.
            bool wantsWall = base.inputBank.jump.down && !base.characterMotor.isGrounded;

            // The cast runs only while jump is held in the air, so a grounded body never sticks.
            RaycastHit wall = default;
            bool onWall = wantsWall && FindWall(chestHeight, WallDirection(), out wall);

            // The handed-over wall is for the first frame only.
            resumeWall = Vector3.zero;

            if (onWall)
            {
                Climb(wall);
                return;
            }

            if (climbing)
            {
                // Climbing upward off the top of a wall lifts him over the ledge.
                bool rising = wallVelocity.y > 0.5f;
                Vector3 was = intoWall;
                StopClimbing();

                if (wantsWall && rising && FindWall(shinHeight, was, out _))
                {
                    // At least 9 m/s upward plus half his move speed forward over the lip, e.g. 7
                    // m/s gives 3.5 m/s forward.
                    float run = Mathf.Max(9f, ClimbSpeed());
                    characterMotor.velocity = Vector3.up * run + was * characterBody.moveSpeed * ledgeForwardCoefficient;
                }
            }
        }

        private void Climb(RaycastHit wall)
        {
            Vector3 into = WallInto(wall);

            if (!climbing)
            {
                climbing = true;
                intoWall = into;
                wallVelocity = Vector3.zero;
                targetHeading = 0;
                snapHeading = true;
            }
            else intoWall = Vector3.Slerp(intoWall, into,
                1f - Mathf.Exp(-wallTurnRate * Time.fixedDeltaTime)).normalized;

            SetGravity(false);

            // Pushing into the wall climbs up; sideways input runs along it.
            Vector3 input = moveVector;
            input.y = 0;
            if (input.sqrMagnitude > 0.01f) input.Normalize();

            float across = Vector3.Dot(input, intoWall);
            Vector3 along = input - intoWall * across;
            // Stick into the wall becomes upward speed and stick away becomes downward; the
            // remainder runs sideways along the wall.
            Vector3 desired = (Vector3.up * across + along) * ClimbSpeed();

            wallVelocity = Vector3.MoveTowards(wallVelocity, desired, wallAcceleration * Time.fixedDeltaTime);

            // A small push into the wall keeps the next probe hitting it.
            characterMotor.velocity = wallVelocity + intoWall * stickSpeed;
            characterMotor.moveDirection = Vector3.zero;
        }

        private float ClimbSpeed()
        {
            if (!characterBody) return moveSpeedStat * 1.25f;
            float speed = characterBody.moveSpeed;
            // Walking climbs as fast as sprinting: the sprint multiplier is applied when not
            // already sprinting.
            if (!characterBody.isSprinting) speed *= characterBody.sprintingSpeedMultiplier;
            return speed * 1.25f;
        }

        private void StopClimbing()
        {
            // Returns early when nothing is held, so calling this every step costs nothing.
            if (!climbing && !gravityOff) return;

            climbing = false;
            wallVelocity = Vector3.zero;
            SetGravity(true);
            ReleaseFacing();
        }

        private static Vector3 WallInto(RaycastHit wall)
        {
            Vector3 into = wall.normal;
            into.y = 0;
            return -into.normalized;
        }

        private void SetGravity(bool on)
        {
            // Changes the count only when the state flips; repeated calls leave it unchanged.
            if (!hasCharacterMotor || gravityOff == !on) return;
            gravityOff = !on;

            CharacterGravityParameters p = characterMotor.gravityParameters;
            // A counter shared with other sources, so each increment must be matched by one
            // decrement.
            p.channeledAntiGravityGranterCount += on ? -1 : 1;
            characterMotor.gravityParameters = p;
        }

        private void FaceWall()
        {
            if (!hasCharacterDirection) return;
            // A turn speed of -1 marks that nothing is stored; the first call saves the real value
            // and freezes turning.
            if (normalTurnSpeed < 0) { normalTurnSpeed = characterDirection.turnSpeed; characterDirection.turnSpeed = 0; }

            characterDirection.moveVector = intoWall;
            characterDirection.forward = intoWall;
        }

        private void ReleaseFacing()
        {
            if (normalTurnSpeed >= 0 && hasCharacterDirection) characterDirection.turnSpeed = normalTurnSpeed;
            normalTurnSpeed = -1;
        }

        private Vector3 WallDirection()
        {
            if (climbing) return intoWall;

            // The direction handed over is tried first so a climb carries across a change of main
            // state.
            if (resumeWall.sqrMagnitude > 0.01f)
                return resumeWall;

            Vector3 stick = moveVector;
            stick.y = 0;
            // With no stick input the flattened aim is used, so he can grab a wall he is looking
            // at.
            if (stick.sqrMagnitude < 0.01f && hasInputBank)
            {
                stick = inputBank.aimDirection;
                stick.y = 0;
            }
            return stick;
        }

        /// <summary>
        /// Remote presentation: a body that is airborne, not falling too fast and faces a wall is
        /// posed as climbing, with its run taken from the measured velocity.
        /// </summary>
        private void UpdateRemoteClimbing(bool winged)
        {
            // Last step's result; the hold speed is more lenient than the speed for first
            // sticking.
            bool hold = climbing;
            climbing = false;

            // A body already posed lets go only when falling faster than the climb speed plus 1.5
            // m/s.
            float speed = hold ? ClimbSpeed() + remoteFallMargin : remoteStickSpeed;
            if (!winged && hasCharacterMotor && !base.characterMotor.isGrounded && base.estimatedVelocity.y >= -speed)
            {
                Vector3 facing = hold ? intoWall : hasCharacterDirection ? characterDirection.forward : transform.forward;

                if (FindWall(chestHeight, facing, out RaycastHit wall))
                {
                    climbing = true;

                    Vector3 into = WallInto(wall);
                    intoWall = hold
                        ? Vector3.Slerp(intoWall, into, 1f - Mathf.Exp(-wallTurnRate * Time.fixedDeltaTime)).normalized
                        : into;

                    // The measured rate, not the motor's velocity: that is zero for a simulated body.
                    wallVelocity = base.estimatedVelocity - intoWall * Vector3.Dot(base.estimatedVelocity, intoWall);

                    if (!hold) { targetHeading = 0; snapHeading = true; }
                }
            }

            if (!climbing)
            {
                wallVelocity = Vector3.zero;
                if (hold) ReleaseFacing();
            }
        }

        /// <summary>Casts from the given height along the horizontal direction for a surface
        /// steep enough to climb.</summary>
        private bool FindWall(float height, Vector3 direction, out RaycastHit hit)
        {
            direction.y = 0;
            if (direction.sqrMagnitude < 0.01f || !hasCharacterMotor)
            {
                hit = default;
                return false;
            }

            Vector3 chest = characterBody.footPosition + Vector3.up * height;
            // The reach is the capsule radius plus the climb's wall distance, 0.6 m.
            float reach = characterMotor.capsuleRadius + SasukeStaticValues.climbWallDistance;

            return Physics.Raycast(chest, direction.normalized, out hit, reach, LayerIndex.world.mask, QueryTriggerInteraction.Ignore)
                && Mathf.Abs(hit.normal.y) < maxWallNormalUp;
        }

        /// <summary>
        /// The run animation's heading: 0 straight up, ±180 straight down, its side given by the
        /// movement along the wall. While standing, aiming along the wall sets it instead.
        /// </summary>
        private void UpdateHeading(bool moving)
        {
            Vector3 run = Vector3.zero;

            if (moving)
            {
                run = wallVelocity;
            }
            else if (characterBody && characterBody.shouldAim && hasInputBank)
            {
                Vector3 aim = inputBank.aimDirection;
                Vector3 overWall = aim - intoWall * Vector3.Dot(aim, intoWall);
                if (overWall.magnitude >= aimAlongWall) run = overWall;
            }

            if (run.sqrMagnitude >= 0.0001f)
            {
                Vector3 along = Vector3.Cross(Vector3.up, intoWall);
                // Measured from straight up: 0 going up, ±180 going down, with the sign given by
                // which side along the wall he moves.
                targetHeading = Mathf.Atan2(-Vector3.Dot(run, along), run.y) * Mathf.Rad2Deg;
            }

            // On the first climbing frame the blend jumps straight to the target instead of
            // sweeping from the previous value.
            if (snapHeading) { heading = targetHeading; snapHeading = false; }
        }

        /// <summary>
        /// Slews the blend at headingTurnRate degrees per second toward where the movement points.
        /// </summary>
        private void TurnOnWall()
        {
            if (!climbing) return;

            // Wrapped to -180..180 so the value fed to the animator never accumulates past a full
            // turn.
            heading = Mathf.DeltaAngle(0, Mathf.MoveTowardsAngle(heading, targetHeading, headingTurnRate * Time.deltaTime));

            Animator animator = base.modelAnimator;
            if (HasHeadingParameter(animator)) animator.SetFloat(wallHeadingParameter, heading);
        }

        /// <summary>
        /// Plays the run or hang pose on the wall layer while climbing, and releases it afterward.
        /// A missing state is skipped silently.
        /// </summary>
        private void UpdateWallAnimation()
        {
            Animator animator = base.modelAnimator;

            bool moving = wallVelocity.magnitude > stillSpeed;

            string state = null;
            if (climbing)
            {
                UpdateHeading(moving);
                string wanted = moving ? runState : hangState;
                if (HasState(animator, wanted)) state = wanted;
            }

            if (state != wallAnimation)
            {
                // A crossfade to the release state happens only when a pose was actually playing.
                if (state != null || wallAnimation != null)
                {
                    PlayCrossfade(wallLayer, state ?? releaseState, 0.15f);
                }

                wallAnimation = state;
            }

            // The run clip's rate follows the wall speed relative to the climb speed.
            if (state != null && moving && animator)
            {
                float cycle = Mathf.Max(1f, ClimbSpeed());
                // Speed relative to the climb speed, clamped to 0.3..2; the divisor is at least 1
                // to avoid a near-zero division.
                animator.SetFloat(wallRunRate, Mathf.Clamp(wallVelocity.magnitude / cycle, 0.3f, 2f));
            }
        }

        private static bool HasState(Animator animator, string state)
        {
            if (!animator) return false;
            int layer = animator.GetLayerIndex(wallLayer);
            return layer >= 0 && animator.HasState(layer, Animator.StringToHash(state));
        }

        private bool HasHeadingParameter(Animator animator)
        {
            if (!animator) return false;
            if (headingParameterFound == 0)
            {
                // Cached: the controller does not change for the lifetime of the state.
                headingParameterFound = -1;
                foreach (AnimatorControllerParameter parameter in animator.parameters)
                    if (parameter.name == wallHeadingParameter) headingParameterFound = 1;
            }
            return headingParameterFound > 0;
        }

        // ---------------------------------------------------------------------
        // Flight
        // ---------------------------------------------------------------------

        /// <summary>Authority-only flight while the form is shown and the body is airborne.</summary>
        private void UpdateFlight(bool winged)
        {
            if (!hasCharacterMotor || !hasInputBank || !base.characterBody) return;

            // Grounded while transformed ends flight, so landing gives back air control and the
            // gravity count.
            bool flying = winged && !base.characterMotor.isGrounded;

            if (flying && !this.flying) StartFlight();
            else if (!flying && this.flying) StopFlight();
            if (!this.flying) return;

            float dt = Time.fixedDeltaTime;
            Vector3 velocity = base.characterMotor.velocity;
            bool charged = base.characterBody.isSprinting;
            float speed = base.characterBody.moveSpeed;

            Vector3 stick = moveVector;
            stick.y = 0;

            // Holding jump hovers; it begins once the body is no longer rising.
            hovering = base.inputBank.jump.down && (hovering || velocity.y <= 0.5f);

            if (charged)
            {
                // The dash follows the aim; the stick picks the horizontal direction and keeps
                // the aim's pitch where it points the same way.
                Vector3 aim = base.inputBank.aimDirection.normalized;
                Vector3 heading = aim;
                if (stick.sqrMagnitude > 0.01f)
                {
                    Vector3 direction = stick.normalized;
                    Vector3 aimHorizontal = new Vector3(aim.x, 0f, aim.z);
                    float pointingSame = aimHorizontal.sqrMagnitude > 0.0001f ? Vector3.Dot(aimHorizontal.normalized, direction) : 0f;
                    float pitch = aim.y * pointingSame;
                    // The horizontal part is scaled by sqrt(1 - pitch²) so the heading stays a
                    // unit vector.
                    heading = direction * Mathf.Sqrt(Mathf.Max(0f, 1f - pitch * pitch)) + Vector3.up * pitch;
                }

                // Dash speed is 2.2 times move speed, e.g. 7 m/s gives 15.4 m/s.
                Vector3 target = heading * speed * 2.2f;
                velocity = Vector3.MoveTowards(velocity, target, 60f * dt);
            }
            else if (hovering)
            {
                // The hover moves with the stick; the aim's pitch raises or lowers him, flipped
                // when the stick points away from the aim.
                Vector3 planar = stick * speed;
                if (stick.sqrMagnitude > 0.01f)
                {
                    Vector3 aim = base.inputBank.aimDirection;
                    Vector3 aimHorizontal = new Vector3(aim.x, 0f, aim.z);
                    bool awayFromAim = aimHorizontal.sqrMagnitude > 0.0001f
                        && Vector3.Dot(aimHorizontal.normalized, stick.normalized) < -0.1f;
                    planar.y = aim.y * (awayFromAim ? -1f : 1f) * stick.magnitude * speed * 1.5f;
                }
                velocity = Vector3.MoveTowards(velocity, planar, 30f * dt);
            }
            else
            {
                // Otherwise a slowed fall with stick steering.
                Vector3 planar = new Vector3(velocity.x, 0f, velocity.z);
                planar = Vector3.MoveTowards(planar, stick * speed, 30f * dt);
                // Fall speed is capped at 3 m/s.
                float vertical = Mathf.Max(velocity.y + Physics.gravity.y * dt, -3f);
                velocity = new Vector3(planar.x, vertical, planar.z);
            }

            base.characterMotor.velocity = velocity;
        }

        private void StartFlight()
        {
            flying = true;
            normalAirControl = base.characterMotor.airControl;
            base.characterMotor.airControl = 0f;

            CharacterGravityParameters p = base.characterMotor.gravityParameters;
            p.channeledAntiGravityGranterCount++;
            base.characterMotor.gravityParameters = p;
        }

        private void StopFlight()
        {
            if (!flying) return;
            flying = false;
            hovering = false;
            if (!hasCharacterMotor) return;

            base.characterMotor.airControl = normalAirControl;

            CharacterGravityParameters p = base.characterMotor.gravityParameters;
            p.channeledAntiGravityGranterCount--;
            base.characterMotor.gravityParameters = p;
        }

        /// <summary>
        /// Estimates a remote body's velocity from its position change, smoothed over fixed steps.
        /// </summary>
        private void MeasureRemoteVelocity()
        {
            float dt = Time.fixedDeltaTime;
            if (dt <= 0f || !hasCharacterMotor) return;

            // Read from the kinematic motor because that position is the one a remote body is
            // moved by.
            Vector3 measured = characterMotor.Motor.TransientPosition;
            if (remoteMeasured)
                remoteVelocity = Vector3.Lerp(remoteVelocity, (measured - remotePosition) / dt,
                    1f - Mathf.Exp(-12f * dt));
            remotePosition = measured;
            remoteMeasured = true;
        }

        /// <summary>Flight poses, run on every machine: the fast-flight loop and tilt while
        /// dashing, the hover-move loop while drifting sideways in the air.</summary>
        private void UpdateFastFlight(bool winged)
        {
            bool airborne = winged && hasCharacterMotor && !base.characterMotor.isGrounded;

            bool dashing = airborne && base.characterBody && base.characterBody.isSprinting;

            Vector3 velocity = !hasCharacterMotor ? Vector3.zero : isAuthority
                ? base.characterMotor.velocity
                : remoteVelocity;
            float lateral = new Vector2(velocity.x, velocity.z).magnitude;
            // Hysteresis: the loop starts above 3 m/s sideways and stops only below 1.5 m/s.
            bool fallingFree = airborne && !dashing && lateral > (flightLoop == "SealHoverMove" ? 1.5f : 3f);

            SetFastFlight(dashing);
            SetFlightLoop(dashing ? "SealFlyFast" : fallingFree ? "SealHoverMove" : null);

            // Only the dash tilts the body.
            if (dashing) ModelTilt.Set(gameObject,
                velocity.sqrMagnitude > 1f ? ModelTilt.PitchOf(velocity) * 0.8f : 0f);

            // Resume the loop if something else released the full-body layer.
            if (flightLoop != null && FullBodyIs(releaseState))
                PlayCrossfade("FullBody, Override", flightLoop, 0.15f);
        }

        private void SetFastFlight(bool on)
        {
            // Guarded so the tilt reset and the trail toggle happen only on a change.
            if (on == this.flyingFast) return;
            this.flyingFast = on;

            if (!on) ModelTilt.Set(gameObject, 0f);

            CursedSeal.CursedSealWings wings = GetComponent<CursedSeal.CursedSealWings>();
            if (wings) wings.SetTrails(on);
        }

        private void SetFlightLoop(string loop)
        {
            if (loop == this.flightLoop) return;
            string leaving = this.flightLoop;
            this.flightLoop = loop;

            if (loop != null) PlayCrossfade("FullBody, Override", loop, 0.25f);
            else if (FullBodyIs(leaving)) PlayCrossfade("FullBody, Override", releaseState, 0.25f);
        }

        private bool FullBodyIs(string state)
        {
            Animator animator = base.modelAnimator;
            if (!animator) return false;

            int layer = animator.GetLayerIndex("FullBody, Override");
            return layer >= 0 && (animator.IsInTransition(layer)
                ? animator.GetNextAnimatorStateInfo(layer)
                : animator.GetCurrentAnimatorStateInfo(layer)).IsName(state);
        }

        /// <summary>
        /// -1 means no turn speed is currently stored.
        /// </summary>
        private float normalTurnSpeed = -1;
    }
}
