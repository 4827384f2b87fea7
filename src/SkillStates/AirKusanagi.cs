/*
 * Runs the three airborne sword blows and the motion that air attacks share. AirKusanagi takes
 * each blow's hit windows, damage shares, duration and exit point from static tables indexed by
 * blow. That index is clamped and replicated, so every peer reads the same row. On the authority
 * it asks AirFollow.Lunge for a capped offset toward the enemy closest to the aim. Each fixed step
 * then passes that offset, the chain and the state clock to AirHold.Update, which turns the offset
 * into root motion and floors the vertical velocity.
 */
using System.Linq;
using RoR2;
using UnityEngine;
using SasukeShippudenMod.Survivors.SasukeShippuden.Nature;
using SasukeShippudenMod.Survivors.SasukeShippuden.Components;
using SasukeShippudenMod.Modules;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.SkillStates
{
    /// <summary>
    /// Airborne Kusanagi blow (1-3): lunges toward a target ahead and holds
    /// the fall off while the blow lands.
    /// </summary>
    public class AirKusanagi : MultiBlow
    {
        /// <summary>
        /// The tables line up by blow index, and starts, ends and cuts hold one entry per hit
        /// window in a row, so blow 1 has three windows.
        /// </summary>
        static readonly string[] states = { "AirKusanagi1", "AirKusanagi2",
            "AirKusanagi3" };
        static readonly float[][] starts =
        {
            new[] { 0.04f, 0.66f }, new[] { 0.12f, 0.24f, 0.36f },
            new[] { 0.12f, 0.60f }
        };
        static readonly float[][] ends =
        {
            new[] { 0.22f, 0.86f }, new[] { 0.22f, 0.34f, 0.46f },
            new[] { 0.35f, 0.88f }
        };
        static readonly float[] earlyExits = { 0.70f, 0.60f, 0.85f };
        static readonly bool?[][] cuts =
        {
            new[] { (bool?)true, (bool?)true },
            new[] { (bool?)true, (bool?)true, (bool?)true },
            new[] { (bool?)true, (bool?)false }
        };

        public int blow;
        Vector3 lunge;
        SasukeShippudenMod.Survivors.SasukeShippuden.Components.AirChain chain;

        public override void OnEnter()
        {
            // Clamped before any table lookup, so a value such as 5 uses the last row instead of
            // throwing.
            blow = Mathf.Clamp(blow, 0, states.Length - 1);
            if (isAuthority)
            {
                // Lunge and chain are only set on the authority; elsewhere they stay zero and
                // null, and AirHold returns at once for non-authority peers anyway.
                lunge = AirFollow.Lunge(characterBody, GetAimRay(), GetTeam(),
                    10f, 25f, 2f, 5f);
                chain = SasukeShippudenMod.Survivors.SasukeShippuden.Components.AirChain.Get(gameObject);
            }
            hitboxGroupName = "KusanagiWideGroup";
            Natured(DamageTypeCombo.GenericPrimary);
            windowStarts = starts[blow];
            windowEnds = ends[blow];
            windowCuts = cuts[blow];
            // Every window of a blow gets the same share: blow 0 gives two windows of 0.9, blow 1
            // three of 0.6, blow 2 two of 1, with the count taken from windowStarts.
            float airShare = blow == 0 ? 0.9f : (blow == 1 ? 0.6f : 1f);
            windowDamage = System.Linq.Enumerable.ToArray(
                System.Linq.Enumerable.Repeat(airShare, windowStarts.Length));
            procCoefficient = 1f;
            pushForce = 250f;
            bonusForce = Vector3.zero;
            baseDuration = SasukeStaticValues.airDurations[blow];
            earlyExitPercentTime = earlyExits[blow];
            hitStopDuration = 0.04f;
            attackRecoil = 0.4f;
            hitHopVelocity = 6f;
            swingSoundString = SasukeSounds.kusanagiSwing;
            hitSoundString = "";
            muzzleString = "SwingCenter";
            swingEffectPrefab = null;
            hitEffectPrefab = SasukeAssets.hitSparkEffect;
            impactSound = SasukeAssets.kusanagiHitSound ?
                SasukeAssets.kusanagiHitSound.index :
                RoR2.Audio.NetworkSoundEventIndex.Invalid;
            playbackRateParam = "Roll.playbackRate";

            base.OnEnter();
            StormVoice.Say(gameObject, SasukeVoiceLines.Grunt, 0.25f);
        }

        protected override void PlayAttackAnimation()
        {
            PlayCrossfade("FullBody, Override", states[blow],
                "Roll.playbackRate", duration, 0.06f);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            AirHold.Update(isAuthority, characterMotor, lunge, chain,
                stopwatch, duration, inHitPause);
        }

        protected override void OnHitEnemyAuthority()
        {
            base.OnHitEnemyAuthority();
            if (chain) chain.Struck();
        }

        public override void OnSerialize(UnityEngine.Networking.NetworkWriter writer)
        {
            base.OnSerialize(writer);
            // Written after the base data and read back in the same order, so clients pick the
            // same table row and animation.
            writer.Write(blow);
        }

        public override void OnDeserialize(UnityEngine.Networking.NetworkReader reader)
        {
            base.OnDeserialize(reader);
            blow = reader.ReadInt32();
        }
    }

    internal static class AirHold
    {
        /// <summary>
        /// The air hold shared by the air blows: while the lunge runs, the
        /// body moves toward the target and does not fall; afterwards the
        /// fall is slowed only while the chain is striking. Hit-pause and
        /// ground contact leave the motor alone.
        /// </summary>
        public static void Update(bool authority, CharacterMotor motor,
            Vector3 lunge, SasukeShippudenMod.Survivors.SasukeShippuden.Components.AirChain chain,
            float stopwatch, float duration, bool inHitPause)
        {
            if (!authority || !motor || motor.isGrounded || inHitPause)
                return;

            const float blowAt = 0.3f;
            // The lunge phase is the first 30% of the duration and exists only when an offset was
            // found. Each fixed step adds lunge times dt/(0.3 × duration), so over the phase the
            // additions sum to about the whole offset; with duration 0.5, a 4 m lunge is spread
            // over 0.15 s.
            bool lunging = lunge != Vector3.zero &&
                stopwatch < duration * blowAt;
            if (lunging)
                motor.rootMotion += lunge *
                    (Time.fixedDeltaTime / (duration * blowAt));
            else if (!chain || !chain.Striking(0.6f))
                return;

            var velocity = motor.velocity;
            // During the lunge the vertical velocity is floored at 0, so the body cannot descend;
            // afterwards, while the chain check passes, it falls at no more than 2 per second.
            // Upward velocity is never reduced.
            velocity.y = Mathf.Max(velocity.y, lunging ? 0f : -2f);
            motor.velocity = velocity;
        }
    }

    internal static class AirFollow
    {
        public static Vector3 Lunge(CharacterBody body, Ray aim,
            RoR2.TeamIndex team, float range, float angle, float stop,
            float max)
        {
            if (!body)
                return Vector3.zero;

            // Sorting by angle makes the first result the enemy closest to the aim line, not the
            // nearest one; candidates must be in line of sight.
            var search = new RoR2.BullseyeSearch
            {
                teamMaskFilter = RoR2.TeamMask.GetEnemyTeams(team),
                filterByLoS = true,
                searchOrigin = aim.origin,
                searchDirection = aim.direction,
                sortMode = RoR2.BullseyeSearch.SortMode.Angle,
                maxDistanceFilter = range,
                maxAngleFilter = angle
            };
            search.RefreshCandidates();
            search.FilterOutGameObject(body.gameObject);
            var target = System.Linq.Enumerable.FirstOrDefault(search.GetResults());
            if (!target)
                return Vector3.zero;

            Vector3 toward = target.transform.position - body.corePosition;
            float distance = toward.magnitude;
            // The offset stops short of the target by stop and is capped at max. With stop 2 and
            // max 5, a target 6 m away gives 4 m, one 9 m away gives 5 m, and one within 2 m gives
            // zero, which AirHold treats as no lunge. A near-zero distance returns zero rather
            // than dividing by it.
            return distance >= 0.01f ?
                (toward / distance) * Mathf.Clamp(distance - stop, 0f, max) :
                Vector3.zero;
        }
    }
}
