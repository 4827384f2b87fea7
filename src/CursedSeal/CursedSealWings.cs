/*
 * Handles the per-body side of the Cursed Seal. On the server, Start subscribes to skill
 * activations and passes each one to CursedSealContent. FixedUpdate keeps the fall-damage flag set
 * while the body is transformed. It clears the flag only on the step the transformation ends, and
 * only if no LaunchFlight is still running; if one is, LaunchFlight clears the flag when it ends.
 * Update spawns exhaustion wisps on the chest and lets them fade. SetTrails turns the wing trails
 * on or off and builds them the first time they are wanted.
 */
using RoR2;
using SasukeShippudenMod.Survivors.SasukeShippuden.Components;
using UnityEngine;
using UnityEngine.Networking;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.CursedSeal
{
    // Wing trails while the seal is up, no fall damage while transformed, and the wisps
    // shown while exhausted.
    public class CursedSealWings : MonoBehaviour
    {
        private const float trailTime = 0.35f;
        private const float trailWidth = 0.3f;

        private CharacterBody body;
        private TrailRenderer[] trails;
        private GameObject wisps;
        /// <summary>
        /// Start subscribes only on the server. This flag makes OnDestroy remove only a handler
        /// that was actually added.
        /// </summary>
        private bool listening;
        /// <summary>
        /// Remembering the last step means the flag is cleared once, when the transformation ends,
        /// not on every step. Flags set by other code while not transformed are left alone.
        /// </summary>
        private bool wasTransformed;

        private void Awake()
        {
            body = GetComponent<CharacterBody>();
        }

        private void Start()
        {
            if (NetworkServer.active && body)
            {
                body.onSkillActivatedServer += OnSkillActivatedServer;
                listening = true;
            }
        }

        private void OnSkillActivatedServer(GenericSkill skill)
        {
            CursedSealContent.OnSkillActivatedServer(body, skill);
        }

        public void SetTrails(bool on)
        {
            // Trails are built on the first request to turn them on. If building fails, trails
            // stays null and the next request tries again.
            if (on && trails == null)
            {
                BuildTrails();
            }

            if (trails == null)
            {
                return;
            }

            foreach (TrailRenderer trail in trails)
            {
                if (trail)
                {
                    trail.emitting = on;
                }
            }
        }

        private void BuildTrails()
        {
            ModelLocator locator = body ? body.modelLocator : null;
            ChildLocator childLocator = locator && locator.modelTransform ? locator.modelTransform.GetComponent<ChildLocator>() : null;
            if (!childLocator || !SasukeAssets.wingTrailMaterial)
            {
                return;
            }

            string[] anchors = { "WingL", "WingR" };
            // The array has one slot per anchor. A missing anchor leaves its slot null, and
            // SetTrails skips null slots.
            trails = new TrailRenderer[anchors.Length];

            for (int i = 0; i < anchors.Length; i++)
            {
                Transform anchor = childLocator.FindChild(anchors[i]);
                if (!anchor)
                {
                    continue;
                }

                GameObject go = new GameObject("CursedSealWingTrail");
                // Passing false keeps a zero local offset, so the trail starts exactly at the wing
                // anchor.
                go.transform.SetParent(anchor, false);

                TrailRenderer trail = go.AddComponent<TrailRenderer>();
                trail.sharedMaterial = SasukeAssets.wingTrailMaterial;
                trail.time = trailTime;
                trail.minVertexDistance = 0.05f;
                // Full width at the head, tapering to zero at the tail. With the 0.3 multiplier
                // below, the head is 0.3 wide.
                trail.widthCurve = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 0f));
                trail.widthMultiplier = trailWidth;
                trail.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                trail.receiveShadows = false;
                // Trails start off, and only SetTrails turns them on.
                trail.emitting = false;

                trails[i] = trail;
            }
        }

        private void FixedUpdate()
        {
            if (!body)
            {
                return;
            }

            bool transformed = CursedSealContent.IsTransformed(body);
            if (NetworkServer.active)
            {
                if (transformed)
                {
                    body.bodyFlags |= CharacterBody.BodyFlags.IgnoreFallDamage;
                }
                else if (wasTransformed && !GetComponent<LaunchFlight>())
                {
                    // If a LaunchFlight is still running, it needs the flag until it lands. Its
                    // OnDestroy clears the flag later because the body is no longer transformed.
                    body.bodyFlags &= ~CharacterBody.BodyFlags.IgnoreFallDamage;
                }
            }
            wasTransformed = transformed;
        }

        private void Update()
        {
            if (!body)
            {
                return;
            }

            // A dead body counts as not exhausted, so its wisps fade away.
            bool exhausted = CursedSealContent.IsExhausted(body) && body.healthComponent && body.healthComponent.alive;
            if (exhausted && !wisps && CursedSealContent.exhaustionPrefab)
            {
                ModelLocator locator = body.modelLocator;
                ChildLocator childLocator = locator && locator.modelTransform ? locator.modelTransform.GetComponent<ChildLocator>() : null;
                Transform mount = childLocator ? childLocator.FindChild("Chest") : null;

                // Uses the body's own transform if the model has no "Chest" child.
                wisps = UnityEngine.Object.Instantiate(CursedSealContent.exhaustionPrefab, mount ? mount : transform);
                wisps.transform.localPosition = Vector3.zero;
            }
            else if (!exhausted && wisps)
            {
                // Stopping emission lets the particles already alive finish. The object is
                // destroyed 1.5 s later, and the field is cleared at once so a new exhaustion
                // spawns new wisps.
                foreach (ParticleSystem particles in wisps.GetComponentsInChildren<ParticleSystem>())
                {
                    particles.Stop(true, ParticleSystemStopBehavior.StopEmitting);
                }
                Destroy(wisps, 1.5f);
                wisps = null;
            }
        }

        private void OnDestroy()
        {
            if (listening && body)
            {
                body.onSkillActivatedServer -= OnSkillActivatedServer;
            }

            // Wisps still present when the component goes are removed at once, without a fade.
            if (wisps)
            {
                UnityEngine.Object.Destroy(wisps);
            }
        }
    }
}
