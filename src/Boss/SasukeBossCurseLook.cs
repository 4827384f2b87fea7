/*
 * Toggles the rival's curse visuals as the curse comes and goes. Each frame, Update checks whether
 * he is cursed and alive, and calls Show only when that differs from the last state. Turning on
 * adds a temporary overlay to the character model and attaches the aura prefab at the Chest child.
 * Turning off destroys the overlay and stops the aura's emission, destroying it a second later.
 * OnDestroy removes both at once.
 */
using R2API;
using RoR2;
using SasukeShippudenMod.Survivors.SasukeShippuden.CursedSeal;
using System;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Networking;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Boss {
    // While the rival is cursed and alive, a purple overlay glows over his body and the seal aura sits on
    // his chest. Both go off again when the curse ends or he dies.
    public class SasukeBossCurseLook : MonoBehaviour {
        /// <summary>
        /// Static, so one loaded material is shared by every instance after the first successful
        /// load.
        /// </summary>
        private static Material overlayMaterial;
        private CharacterBody body;
        private TemporaryOverlayInstance overlay;
        private GameObject aura;
        private bool on;

        private void Start() => body = GetComponent<CharacterBody>();

        // The void elite's overlay, or failing that a copy of the full-crit glow tinted deep purple.
        private static Material OverlayMaterial() {
            if (overlayMaterial) return overlayMaterial;
            Material material = null;
            // WaitForCompletion blocks until the load ends; an exception is logged and the
            // fallback is tried.
            try { material = Addressables.LoadAssetAsync<Material>("RoR2/DLC1/EliteVoid/matEliteVoidOverlay.mat").WaitForCompletion(); } catch (Exception ex) { Log.Warning("the Sasuke rival: no void overlay for Level One (" + ex.Message + ")"); }
            if (material) { overlayMaterial = material; return overlayMaterial; }
            Material fallback = LegacyResourcesAPI.Load<Material>("Materials/matFullCrit");
            // Neither found: nothing is cached, so the next call retries, and Show skips the
            // overlay but still adds the aura.
            if (!fallback) return null;
            // Tinting a new copy leaves the shared full-crit material untouched.
            Material copy = new Material(fallback) { name = "matSasukeBossCurseOverlay" };
            overlayMaterial = copy;
            if (overlayMaterial.HasProperty("_TintColor")) overlayMaterial.SetColor("_TintColor", new Color(0.5f, 0.1f, 0.95f, 0.85f));
            return overlayMaterial;
        }

        private void Update() {
            bool should = SasukeBossMechanics.Cursed(body) && body.healthComponent && body.healthComponent.alive;
            // Acting only on change keeps the overlay and aura from being recreated every frame.
            if (should != on) Show(should);
        }

        private void Show(bool show) {
            on = show;
            Transform model = body && body.modelLocator ? body.modelLocator.modelTransform : null;
            if (show) {
                CharacterModel characterModel = model ? model.GetComponent<CharacterModel>() : null;
                Material mark = OverlayMaterial();
                // The null check keeps a second overlay from stacking onto the model.
                if (characterModel && mark && overlay == null) {
                    overlay = TemporaryOverlayManager.AddOverlay(model.gameObject);
                    overlay.originalMaterial = mark;
                    // With the alpha animation off, the overlay goes away only through Show(false)
                    // or OnDestroy.
                    overlay.animateShaderAlpha = false;
                    overlay.AddToCharacterModel(characterModel);
                }
                ChildLocator locator = model ? model.GetComponent<ChildLocator>() : null;
                Transform chest = locator ? locator.FindChild("Chest") : null;
                if (!aura && CursedSealContent.auraPrefab) {
                    // Falls back to this object when the model has no Chest child.
                    aura = Instantiate(CursedSealContent.auraPrefab, chest ? chest : transform);
                    aura.transform.localPosition = Vector3.zero;
                    aura.transform.localRotation = Quaternion.identity;
                }
            } else {
                if (overlay != null) { overlay.Destroy(); overlay = null; }
                if (aura) {
                    // Stopping emission lets live particles fade out before the delayed destroy.
                    // Clearing the field lets the next curse spawn a fresh aura.
                    foreach (ParticleSystem particle in aura.GetComponentsInChildren<ParticleSystem>()) particle.Stop(true, ParticleSystemStopBehavior.StopEmitting);
                    Destroy(aura, 1f);
                    aura = null;
                }
            }
        }

        /// <summary>
        /// On destruction both go at once, with no fade-out.
        /// </summary>
        private void OnDestroy() {
            if (overlay != null) overlay.Destroy();
            if (aura) Destroy(aura);
        }
    }
}
