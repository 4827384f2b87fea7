using System.Collections.Generic;
using RoR2;
using SasukeShippudenMod.Survivors.SasukeShippuden.Nature;
using UnityEngine;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Components
{
    // The sword trail on the model, drawn from the blade's tip. It also keeps the tip's recent
    // path, which SlashArc traces.
    public class BladeTrail : MonoBehaviour
    {
        // How long trail points last until Hold asks for another time.
        private const float fade = 0.2f;
        // Tip positions older than this are dropped from the path.
        private const float history = 1f;

        internal readonly List<(float time, Vector3 point)> path = new List<(float time, Vector3 point)>();

        private TrailRenderer trail;
        private Transform tip;
        private float emitUntil;

        internal static BladeTrail Of(GameObject body)
        {
            ModelLocator locator = body ? body.GetComponent<ModelLocator>() : null;
            return locator && locator.modelTransform ? locator.modelTransform.GetComponent<BladeTrail>() : null;
        }

        // Emits for the given seconds: the dark material for dark blows, the fire one when the
        // blade's nature is fire, the plain one otherwise.
        public static void Emit(GameObject body, float seconds, bool dark)
        {
            BladeTrail blade = Of(body);
            Material material = dark ? SasukeAssets.bladeTrailDarkMaterial
                : BladeNature.IsFire(body) ? SasukeAssets.bladeTrailFireMaterial : SasukeAssets.bladeTrailMaterial;
            if (!blade || !material)
            {
                return;
            }

            blade.Build();
            blade.trail.sharedMaterial = material;
            blade.trail.emitting = true;
            blade.emitUntil = Time.time + seconds;
        }

        // Points already drawn stay this long before they fade, so a long hold shows the whole
        // swing and a short one lets it die down.
        public static void Hold(GameObject body, float seconds)
        {
            BladeTrail blade = Of(body);
            if (blade && blade.trail)
            {
                blade.trail.time = seconds;
            }
        }

        public static void Stop(GameObject body)
        {
            BladeTrail blade = Of(body);
            if (blade && blade.trail)
            {
                blade.trail.emitting = false;
            }
        }

        // Built on first use, under the blade's tip, or the model itself when it has none.
        private void Build()
        {
            if (trail)
            {
                return;
            }

            ChildLocator locator = GetComponent<ChildLocator>();
            tip = locator ? locator.FindChild("BladeTip") : null;
            if (!tip)
            {
                tip = transform;
            }

            GameObject go = new GameObject("SasukeShippudenBladeTrail");
            go.transform.SetParent(tip, false);
            trail = go.AddComponent<TrailRenderer>();
            trail.time = fade;
            trail.minVertexDistance = 0.05f;
            // Full width at the tip's newest point, tapering to nothing at the tail.
            trail.widthCurve = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 0f));
            trail.widthMultiplier = 0.35f;
            trail.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            trail.emitting = false;
        }

        // After animation, so the tip's recorded position is the one drawn this frame.
        private void LateUpdate()
        {
            if (!trail)
            {
                return;
            }

            if (trail.emitting && Time.time >= emitUntil)
            {
                trail.emitting = false;
            }

            if (trail.emitting)
            {
                path.Add((Time.time, tip.position));
            }

            while (path.Count > 0 && path[0].time < Time.time - history)
            {
                path.RemoveAt(0);
            }
        }
    }
}
