/*
 * Plays a timed opening show: the body is hidden, held in place and, on the server, made
 * invulnerable, then the state waits until IntroCamera.ScreenClear reports true or maxWait passes.
 * From that moment showTime drives every step. Bolts, the dragon, the reveal, the strike, the
 * Chidori gather, the hold and the flare each fire once, guarded by their flags, while IntroCamera
 * follows its shot list. Only the authority ends the state, at duration or on player input after
 * skippableAfter. OnExit undoes the hiding, the aim animator change, the camera and the buff.
 */
using EntityStates;
using RoR2;
using RoR2.Audio;
using SasukeShippudenMod.Modules;
using SasukeShippudenMod.Survivors.SasukeShippuden.Components;
using UnityEngine;
using UnityEngine.Networking;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.SkillStates
{
    /// <summary>
    /// Opening performance: lightning falls around Sasuke, Kirin strikes where he stands, he is
    /// revealed, and Chidori forms in his hand before the fight begins.
    /// </summary>
    public class SasukeIntro : BaseState, IChidoriState
    {
        /// <summary>
        /// Measured in fixedAge from entering the state, so the show starts after 6 s even if the
        /// screen never clears.
        /// </summary>
        private const float maxWait = 6f;
        private const float stormRadius = 6f;
        private const float dragonAt = 0.2f;

        /// <summary>
        /// From this showTime on, input can end the state and the minimum interrupt priority drops
        /// from Death to Skill.
        /// </summary>
        private const float skippableAfter = 1.4f;

        private Transform model;
        private CharacterModel characterModel;
        private AimAnimator aimAnimator;
        private IntroCamera introCamera;

        private Vector3 feet, forward, clouds;
        private bool hidden;

        private bool showing;
        private float showStart;
        /// <summary>
        /// Counts from the show's start rather than from entering, and is only meaningful once
        /// showing is true.
        /// </summary>
        private float showTime => fixedAge - showStart;
        /// <summary>
        /// Index into the three parallel bolt arrays below, so those arrays must keep equal
        /// lengths.
        /// </summary>
        private int bolts;
        private bool dragon, arrived, struck;
        private bool gathering, holding, flared;
        /// <summary>
        /// Must stay ascending because the while loop in FixedUpdate stops at the first time not
        /// yet reached.
        /// </summary>
        private static readonly float[] boltTimes = new[] { 0.30f, 0.55f, 2.20f, 2.65f };
        /// <summary>
        /// Degrees around the vertical axis, measured from the flattened forward.
        /// </summary>
        private static readonly float[] boltAngles = new[] { 140f, 220f, 60f, -70f };
        private static readonly float[] boltDistances = new[] { 3.5f, 3.8f, 2.8f, 3f };
        private const float arriveAt = 0.93f, arriveDuration = 0.6333333f;
        private const float strikeAt = 1.05f;
        private const float gatherAt = 1.55f;
        private const float gatherDuration = 0.36666667f;
        private const float holdAt = 1.9166666f;
        private const float flareAt = 3.0f;
        private const float duration = 3.4f;

        public override void OnEnter()
        {
            base.OnEnter();

            model = GetModelTransform();
            // Captured once. The body is held still, so every effect stays anchored to this point.
            feet = characterBody.footPosition;
            forward = characterDirection ? characterDirection.forward : transform.forward;
            // A facing that is nearly vertical has no usable horizontal part, so world forward is
            // used instead.
            forward.y = 0; forward = forward.sqrMagnitude > 0.001f ? forward.normalized : Vector3.forward;
            clouds = feet + Vector3.up * 6.6f;

            characterModel = model ? model.GetComponent<CharacterModel>() : null;
            // hidden records that this state added to invisibilityCount, so Reveal takes it back
            // exactly once.
            if (characterModel) { characterModel.invisibilityCount++; hidden = true; }

            aimAnimator = GetAimAnimator();
            if (aimAnimator) aimAnimator.enabled = false;

            // Shot times are in show seconds, and the last shot lands at duration.
            introCamera = new IntroCamera(gameObject, feet, forward, new[]
            {
                new IntroCamera.Shot(0.00f, 25f, 9.0f, 0.6f, 5.5f, 62f),
                new IntroCamera.Shot(0.80f, 22f, 9.0f, 0.7f, 4.0f, 60f),
                new IntroCamera.Shot(strikeAt, 20f, 7.5f, 1.0f, 1f, 56f),
                new IntroCamera.Shot(skippableAfter, 15f, 6.5f, 1.2f, 1f, 52f),

                new IntroCamera.Shot(2.60f, -30f, 4.6f, 1.4f, 1.15f, 40f),
                new IntroCamera.Shot(duration, -34f, 4.4f, 1.4f, 1.15f, 38f),
            });

            // Granted only on the server; OnExit removes it under the same check.
            if (NetworkServer.active)
                characterBody.AddBuff(RoR2Content.Buffs.HiddenInvincibility);

            if (isAuthority && characterMotor)
                characterMotor.velocity = Vector3.zero;
        }

        public override void Update()
        {
            base.Update();
            // Uses the per-frame age so the camera moves smoothly, and holds at time zero until
            // the show starts.
            introCamera.Update(showing ? base.age - showStart : 0f);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            if (isAuthority && characterMotor)
            {
                characterMotor.moveDirection = Vector3.zero;
                // Keeps only downward speed, so he can settle onto the ground but cannot rise or
                // drift: a y of 3 becomes 0, and a y of -2 stays -2.
                characterMotor.velocity = new Vector3(0, Mathf.Min(0, characterMotor.velocity.y), 0);
            }

            if (!showing)
            {
                // Wait until the screen is clear, or until maxWait elapses.
                if (!IntroCamera.ScreenClear() && fixedAge < maxWait) return;

                showing = true;
                showStart = fixedAge;
                GatherStorm();
            }

            float t = showTime;
            // A while loop lets one slow step catch up on several bolts: at t = 0.6, bolts 0 and 1
            // both fire.
            while (bolts < boltTimes.Length && t >= boltTimes[bolts])
            {
                Bolt(boltAngles[bolts], boltDistances[bolts]);
                bolts++;
            }

            if (!dragon && t >= dragonAt)
            {
                dragon = true;
                if (SasukeAssets.kirinDragonEffect)
                    EffectManager.SpawnEffect(SasukeAssets.kirinDragonEffect, new EffectData
                    {
                        origin = feet, start = clouds, scale = 6f, genericFloat = 0.85f,
                    }, false);
            }

            if (!arrived && t >= arriveAt)
            {
                arrived = true;
                // The reveal at 0.93 comes just before the strike at 1.05, so he is visible when
                // Kirin lands.
                Reveal();
                PlayCrossfade("FullBody, Override", "Arrive", "Roll.playbackRate", arriveDuration, 0.02f);
            }

            if (!struck && t >= strikeAt)
            {
                struck = true;
                Strike();
            }

            if (!gathering && t >= gatherAt)
            {
                gathering = true;
                PlayCrossfade("FullBody, Override", "ChidoriGather", "Roll.playbackRate", gatherDuration, 0.08f);
                SasukeCast.Get(gameObject).Light(GetModelChildLocator(), SasukeAssets.chidoriPrefab, "ChidoriPoint");
                Util.PlaySound(SasukeSounds.bladeCrackle, gameObject);
                StormVoice.Say(gameObject, SasukeVoiceLines.Intro, 1f, true);
            }
            if (!holding && t >= holdAt)
            {
                holding = true;
                PlayCrossfade("FullBody, Override", "ChidoriHold", 0.06f);
                Util.PlaySound(SasukeSounds.kirinCast, gameObject);
            }
            if (!flared && t >= flareAt)
            {
                flared = true;
                Transform locator = FindModelChild("ChidoriPoint");
                if (SasukeAssets.chidoriBurstEffect)
                    EffectManager.SpawnEffect(SasukeAssets.chidoriBurstEffect, new EffectData
                    {
                        origin = locator ? locator.position : characterBody.corePosition, scale = 1.2f,
                    }, false);
                ShakeEmitter.CreateSimpleShakeEmitter(feet,
                    new Wave { amplitude = 1.2f, frequency = 25.0f, cycleOffset = 0f },
                    0.2f, 20f, true);
            }

            // Every machine plays the visuals, but only the authority decides when to leave.
            if (!isAuthority) return;

            // At t = 1.5 with the stick held the state ends; at t = 1.0 the same input is ignored.
            if (t >= duration || (t >= skippableAfter && WantsToGo()))
                outer.SetNextStateToMain();
        }

        /// <summary>Raises the storm clouds above Sasuke and marks the ground under his feet.</summary>
        private void GatherStorm()
        {
            // duration and strikeAt travel to the effects through genericFloat.
            if (SasukeAssets.kirinCloudEffect)
                EffectManager.SpawnEffect(SasukeAssets.kirinCloudEffect, new EffectData
                {
                    origin = clouds, scale = stormRadius, genericFloat = duration,
                }, false);

            if (SasukeAssets.kirinMarkEffect)
                EffectManager.SpawnEffect(SasukeAssets.kirinMarkEffect, new EffectData
                {
                    origin = feet, scale = 3f, genericFloat = strikeAt,
                }, false);

            Util.PlaySound(SasukeSounds.kirinCast, gameObject);
            ShakeEmitter.CreateSimpleShakeEmitter(feet,
                new Wave { amplitude = 0.6f, frequency = 12f, cycleOffset = 0f },
                1f, 25f, true);
        }

        private void Bolt(float angle, float distance)
        {
            // Rotates the flat forward by the angle, scales it by the distance and lets
            // SkyBolts.OnGround place the point. For 140° and 3.5 m, the point lies 3.5 m out and
            // well behind him.
            Vector3 point = SkyBolts.OnGround(feet + Quaternion.AngleAxis(angle, Vector3.up) * forward * distance);
            // start leans each bolt outward from the cloud centre by 40% of the ground offset.
            if (SasukeAssets.boltImpactEffect)
                EffectManager.SpawnEffect(SasukeAssets.boltImpactEffect, new EffectData
                {
                    origin = point, start = clouds + (point - feet) * 0.4f, scale = 1.2f,
                }, false);
            Util.PlaySound(SasukeSounds.stormBolt, gameObject);
        }

        /// <summary>The release. Plays Kirin's strike, a bolt impact where Sasuke stands, and a
        /// heavy camera shake.</summary>
        private void Strike()
        {
            if (SasukeAssets.kirinStrikeEffect)
                EffectManager.SpawnEffect(SasukeAssets.kirinStrikeEffect, new EffectData
                {
                    origin = feet, start = clouds, scale = 5f,
                }, false);

            if (SasukeAssets.boltImpactEffect)
                EffectManager.SpawnEffect(SasukeAssets.boltImpactEffect, new EffectData
                {
                    origin = feet, start = clouds, scale = 3f,
                }, false);

            Util.PlaySound(SasukeSounds.kirinStrike, gameObject);
            Util.PlaySound(SasukeSounds.stormBolt, gameObject);
            Util.PlaySound(SasukeSounds.bladeLightningHit, gameObject);
            ShakeEmitter.CreateSimpleShakeEmitter(feet,
                new Wave { amplitude = 4f, frequency = 25.0f, cycleOffset = 0f },
                0.45f, 25f, true);
        }

        private void Reveal()
        {
            // Called from both FixedUpdate and OnExit, so this guard keeps the count from dropping
            // twice.
            if (!hidden) return;
            hidden = false;
            if (characterModel) characterModel.invisibilityCount--;
        }

        /// <summary>
        /// 0.04 squared means a stick push of at least 0.2; any jump, sprint or skill button also
        /// counts.
        /// </summary>
        private bool WantsToGo() =>
            inputBank &&
            (inputBank.moveVector.sqrMagnitude > 0.04f ||
             inputBank.jump.down || inputBank.sprint.down ||
             inputBank.skill1.down || inputBank.skill2.down ||
             inputBank.skill3.down || inputBank.skill4.down);

        public override void OnExit()
        {
            Reveal();
            if (aimAnimator) aimAnimator.enabled = true;
            // Hands the view back over 0.6 s.
            introCamera.Release(0.6f);

            if (NetworkServer.active)
                characterBody.RemoveBuff(RoR2Content.Buffs.HiddenInvincibility);

            // Clears the full-body override layer so no intro pose lingers into the main state.
            PlayCrossfade("FullBody, Override", "BufferEmpty", 0.2f);

            base.OnExit();
        }

        /// <summary>
        /// Before the show starts, or during its first 1.4 s, only Death can interrupt.
        /// </summary>
        public override InterruptPriority GetMinimumInterruptPriority() =>
            showing && showTime >= skippableAfter ? InterruptPriority.Skill : InterruptPriority.Death;
    }
}
