/*
 * The shared base for the boss states. It holds a synced target and helpers that play animations
 * on the "FullBody, Override" layer, control facing, and pin or place the body through the
 * character motor. It also provides ground and arena lookups. The movement helpers act only on the
 * authority and leave other peers alone.
 */
using System.Collections.Generic;
using EntityStates;
using KizunaMod;
using RoR2;
using SasukeShippudenMod.Survivors.SasukeShippuden.Components;
using UnityEngine;
using UnityEngine.Networking;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Boss
{
    public abstract class BossState : BaseState
    {
        /// <summary>
        /// Written and read by OnSerialize and OnDeserialize, so each peer sees the same target.
        /// </summary>
        public GameObject target;

        protected CharacterBody TargetBody
        {
            // The component is looked up on every access, not cached.
            get { return target ? target.GetComponent<CharacterBody>() : null; }
        }

        protected bool Sealed
        {
            get { return SasukeBoss.IsSealed(characterBody); }
        }

        /// <summary>
        /// Resolves the state against the animator with a fallback, then plays it with its duration
        /// clamped to at least 0.05 s.
        /// </summary>
        protected void Play(string state, float duration, float crossfade = 0.08f, string fallback = "BufferEmpty")
        {
            string resolved = SasukeAnimator.Resolve(GetModelAnimator(),
                "FullBody, Override", state, fallback);
            PlayCrossfade("FullBody, Override", resolved,
                "Roll.playbackRate",
                Mathf.Max(0.05f, duration), crossfade);
        }

        /// <summary>
        /// Plays on the gesture layer with no crossfade, clamping the duration the same way as
        /// Play.
        /// </summary>
        protected void Gesture(string state, float duration)
        {
            PlayAnimation("Gesture, Override", state,
                "ThrowBomb.playbackRate",
                Mathf.Max(0.05f, duration), 0f);
        }

        protected void Release(float crossfade = 0.2f)
        {
            PlayCrossfade("FullBody, Override",
                "BufferEmpty", crossfade);
        }

        protected void Face(Vector3 point)
        {
            Vector3 to = BossStrike.Flat(point - transform.position);
            if (characterDirection && to.sqrMagnitude > 0.01f) characterDirection.forward = to.normalized;
        }

        /// <summary>
        /// Turns by at most most degrees. A target 90 degrees off with most = 30 gives a 30-degree
        /// turn.
        /// </summary>
        protected void Turn(Vector3 point, float most)
        {
            Vector3 to = BossStrike.Flat(point - transform.position);
            if (characterDirection && to.sqrMagnitude > 0.01f)
            {
                characterDirection.forward = Vector3.RotateTowards(Forward, to.normalized, most * Mathf.Deg2Rad, 0f);
            }
        }

        /// <summary>
        /// Changes the playback rate of a clip already playing without restarting it. A 1.2 s clip
        /// paced to 0.6 s plays at rate 2.
        /// </summary>
        protected void Pace(string state, float duration)
        {
            Animator animator = GetModelAnimator();
            if (animator) animator.SetFloat("Roll.playbackRate",
                SasukeAnimator.ClipLength(state) / Mathf.Max(0.05f, duration));
        }

        protected Vector3 Forward
        {
            get
            {
                // The facing is flattened, and world forward is used when it is nearly vertical.
                Vector3 f = characterDirection ? characterDirection.forward : transform.forward;
                f.y = 0f;
                return f.sqrMagnitude > 0.001f ? f.normalized : Vector3.forward;
            }
        }

        protected void Hold()
        {
            if (!isAuthority || !characterMotor) return;
            characterMotor.moveDirection = Vector3.zero;
            // When sealed the body is frozen in place; otherwise horizontal and upward speed are
            // removed but falling continues.
            characterMotor.velocity = Sealed ? Vector3.zero : new Vector3(0f, Mathf.Min(0f, characterMotor.velocity.y), 0f);
        }

        protected void PlaceFeet(Vector3 feet)
        {
            if (!isAuthority || !characterMotor) return;
            characterMotor.moveDirection = Vector3.zero;
            characterMotor.velocity = Vector3.zero;
            // Keeps the offset between the transform and the feet, so the feet land exactly on the
            // given point.
            characterMotor.Motor.SetPosition(feet + (transform.position - characterBody.footPosition), false);
        }

        public override void OnSerialize(NetworkWriter writer)
        {
            base.OnSerialize(writer);
            writer.Write(target);
        }

        public override void OnDeserialize(NetworkReader reader)
        {
            base.OnDeserialize(reader);
            target = reader.ReadGameObject();
        }

        protected Vector3 Short(Vector3 from, Vector3 to)
        {
            Vector3 along = BossStrike.Flat(to - from);
            // The distance from the target point: with a radius of 1 it is 1.5 + 2 = 3.5 units.
            float clear = Mathf.Max(characterBody.radius, 1.5f) + 2f;
            along = along.sqrMagnitude > 0.25f ? along.normalized : Forward;
            // Tries the spot back toward from first, then the one past to. A spot is accepted only
            // if floor lies within 3 units of to's height; otherwise to is returned.
            foreach (float side in new float[] { -1f, 1f })
            {
                Vector3 at = to + along * clear * side;
                RaycastHit hit;
                if (Physics.Raycast(at + Vector3.up * 4f, Vector3.down, out hit, 8f, RoR2.LayerIndex.world.mask, QueryTriggerInteraction.Ignore)
                    && Mathf.Abs(hit.point.y - to.y) < 3f)
                    return hit.point;
            }
            return to;
        }

        protected Transform Child(string name)
        {
            return FindModelChild(name);
        }

        protected void Say(string[] lines, bool important = true)
        {
            SasukeShippudenMod.Modules.StormVoice.Say(gameObject, lines, 1f, important);
        }

        protected Vector3 FloorCenter
        {
            // Falls back to the boss's own feet when there is no current arena.
            get { return KizunaArena.current != null ? KizunaArena.current.center : characterBody.footPosition; }
        }

        protected static Vector3 GroundUnder(CharacterBody of)
        {
            RaycastHit hit;
            // Casts down up to 200 units from 0.5 above the feet against world geometry only. If
            // nothing is hit, it returns the feet.
            if (Physics.Raycast(of.footPosition + Vector3.up * 0.5f, Vector3.down, out hit,
                200f, RoR2.LayerIndex.world.mask, QueryTriggerInteraction.Ignore))
                return hit.point;
            return of.footPosition;
        }

        /// <summary>Eased travel, so steps decelerate into place rather than pivot in.</summary>
        protected static Vector3 Ease(Vector3 from, Vector3 to, float t)
        {
            // t is clamped, so values outside 0 to 1 stay at the ends; at t = 0.5 the result is
            // halfway.
            return Vector3.Lerp(from, to, Mathf.SmoothStep(0f, 1f, Mathf.Clamp01(t)));
        }

        protected List<CharacterBody> Foes()
        {
            // Asks BossStrike for the foes of this body's team.
            return BossStrike.Foes(GetTeam());
        }
    }
}
