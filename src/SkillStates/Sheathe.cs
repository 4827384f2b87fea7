/*
 * Plays a sheathing clip once after a sword blow ends, provided the body is still standing.
 * BlowStarted and BlowEnded, both keyed by the body object, mark the blow's start and end.
 * BlowEnded records the end time only when the blade is drawn. Update then waits 0.12 s, so a
 * following BlowStarted can clear the end time before anything plays. A value of -1 in endedAt or
 * sheathingUntil means nothing is pending, and leaving the standing condition while the clip runs
 * cancels it.
 */
using RoR2;
using SasukeShippudenMod.Survivors.SasukeShippuden.CursedSeal;
using SasukeShippudenMod.Survivors.SasukeShippuden.SkillStates;
using UnityEngine;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.SkillStates
{
    /// <summary>
    /// At the end of a blow, slides the blade away once, unless the next
    /// blow begins.
    /// </summary>
    public class Sheathe : MonoBehaviour
    {
        const float standingSpeed = 2f;
        CharacterBody body;
        CharacterMotor motor;
        Transform bladeBase, bladeTip;
        bool striking;
        float endedAt = -1f, sheathingUntil = -1f;

        const float minBladeLength = 0.3f;

        public static void BlowStarted(GameObject bodyObject)
        {
            var sheathe = bodyObject ? bodyObject.GetComponent<Sheathe>() : null;
            if (!sheathe)
                return;

            sheathe.striking = true;
            sheathe.endedAt = -1f;
            sheathe.sheathingUntil = -1f;
        }

        public static void BlowEnded(GameObject bodyObject)
        {
            var sheathe = bodyObject ? bodyObject.GetComponent<Sheathe>() : null;
            if (!sheathe)
                return;

            sheathe.striking = false;
            var animator = sheathe.ModelAnimator();
            // With no animator, or a blade no longer than 0.3, endedAt stays -1 and nothing is
            // sheathed.
            sheathe.endedAt = animator && sheathe.BladeDrawn(animator) ? Time.time : -1f;
        }

        Animator ModelAnimator()
        {
            return !body || !body.modelLocator ||
                   !body.modelLocator.modelTransform ? null :
                body.modelLocator.modelTransform.GetComponent<Animator>();
        }

        void Awake()
        {
            body = GetComponent<CharacterBody>();
            motor = GetComponent<CharacterMotor>();
        }

        bool BladeDrawn(Animator animator)
        {
            // The blade points are found lazily and looked up again on each call while either is
            // missing.
            if (!bladeBase || !bladeTip)
            {
                var locator = animator.GetComponent<ChildLocator>();
                bladeBase = locator ? locator.FindChild("BladeBase") : null;
                bladeTip = locator ? locator.FindChild("BladeTip") : null;
                if (!bladeBase || !bladeTip)
                    return false;
            }

            return (bladeTip.position - bladeBase.position).sqrMagnitude >
                minBladeLength * minBladeLength;
        }

        bool Standing()
        {
            if (!motor || !motor.isGrounded || CursedSealContent.IsTransformed(body))
                return false;

            var velocity = motor.velocity;
            velocity.y = 0f;
            // Standing means grounded, not transformed and a horizontal speed of at most 2;
            // vertical speed is ignored.
            return velocity.sqrMagnitude <= standingSpeed * standingSpeed;
        }

        void Update()
        {
            var animator = ModelAnimator();
            if (!animator)
                return;

            int layer = animator.GetLayerIndex("FullBody, Override");
            if (layer < 0)
                return;

            if (sheathingUntil >= 0f)
            {
                if (Time.time >= sheathingUntil)
                    sheathingUntil = -1f;
                else if (!Standing())
                {
                    sheathingUntil = -1f;
                    // The layer is reset only while it still shows the sheathe clip, so a newer
                    // animation on it is left alone.
                    if (animator.GetCurrentAnimatorStateInfo(layer)
                            .IsName("KusanagiSheathe"))
                        animator.CrossFadeInFixedTime("BufferEmpty", 0.12f,
                            layer);
                }

                return;
            }

            if (striking || endedAt < 0f || Time.time - endedAt < 0.12f)
                return;

            // endedAt is cleared before the standing check, so a blow that ends while the body is
            // moving never sheathes later.
            endedAt = -1f;
            if (!Standing() ||
                !animator.HasState(layer,
                    Animator.StringToHash("KusanagiSheathe")))
                return;

            // The rate makes the clip last 0.45 s, matching sheathingUntil: a 0.9 s clip plays at
            // rate 2.
            animator.SetFloat("Roll.playbackRate",
                SasukeAnimator.ClipLength("KusanagiSheathe") / 0.45f);
            animator.CrossFadeInFixedTime("KusanagiSheathe", 0.1f, layer);
            sheathingUntil = Time.time + 0.45f;
        }
    }
}
