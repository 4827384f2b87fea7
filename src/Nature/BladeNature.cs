/*
 * keeps a per-body choice of fire or lightning and shows a heat counter beside the crosshair for
 * the watched body. BladeNature is a plain component read through static helpers that tolerate a
 * missing object or component. NatureHud attaches itself to every HUD through an Awake hook and
 * builds its icon and label lazily. Each frame it follows the HUD's target body, hides unless that
 * body carries a BladeNature, and reads the heat through Heat.Known.
 */
using UnityEngine;
using RoR2;
using RoR2.UI;
using UnityEngine.UI;
using TMPro;
using SasukeShippudenMod.Survivors.SasukeShippuden.Components;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Nature
{
    // a chosen nature for the bladework of a body: fire or lightning.
    public class BladeNature : MonoBehaviour
    {
        public bool fire;

        /// <summary>
        /// time of the last real switch; it starts at negative infinity so nothing reads as just
        /// changed.
        /// </summary>
        public float changedAt = float.NegativeInfinity;

        public static BladeNature Of(GameObject bodyObject)
        {
            return bodyObject ? bodyObject.GetComponent<BladeNature>() : null;
        }

        public static bool IsFire(GameObject bodyObject)
        {
            var nature = Of(bodyObject);
            return nature && nature.fire;
        }

        public static void Set(GameObject bodyObject, bool fire)
        {
            var nature = Of(bodyObject);
            // returns before any side effect when the component is missing or the nature is
            // unchanged, so the sound and BladeCurrent.Keep fire only on an actual switch.
            if (!nature || nature.fire == fire) return;
            nature.fire = fire;
            nature.changedAt = UnityEngine.Time.time;
            Util.PlaySound(fire ? SasukeSounds.natureFire : SasukeSounds.natureLightning, bodyObject);
            BladeCurrent.Keep(bodyObject, 1.2f);
        }
    }

    // a small fire head folded into the main HUD beside the crosshair, with
    // the heat that powers it: dim without heat, flaring as heat arrives.
    public class NatureHud : MonoBehaviour
    {
        const float size = 26f;
        const float flashDuration = 0.35f;
        const float flashScale = 1.6f;
        static readonly Vector2 offset = new Vector2(46f, -34f);

        HUD hud;
        RectTransform root;
        Image icon;
        TextMeshProUGUI heatLabel;
        GameObject lastTarget;
        BladeNature targetNature;
        bool heated;
        /// <summary>
        /// time heat last rose from zero; negative infinity keeps the flare off until the first
        /// heat arrives.
        /// </summary>
        float heatedAt = float.NegativeInfinity;

        public static void Init()
        {
            On.RoR2.UI.HUD.Awake += HUD_Awake;
        }

        static void HUD_Awake(On.RoR2.UI.HUD.orig_Awake orig, RoR2.UI.HUD self)
        {
            orig.Invoke(self);
            // each HUD created after Init gets its own instance, tied to that HUD.
            self.gameObject.AddComponent<NatureHud>().hud = self;
        }

        void Update()
        {
            var target = hud ? hud.targetBodyObject : null;
            // the component lookup is redone only when the target changes, not every frame.
            if (target != lastTarget)
            {
                lastTarget = target;
                targetNature = BladeNature.Of(target);
            }
            if (!targetNature)
            {
                if (root) root.gameObject.SetActive(false);
                return;
            }
            // Build is retried each frame until it succeeds, and nothing shows in the meantime.
            if (!root && !Build()) return;
            root.gameObject.SetActive(true);

            int heat = Heat.Known(target ? target.GetComponent<RoR2.CharacterBody>() : null);
            if ((heat > 0) != heated)
            {
                heated = heat > 0;
                if (heated) heatedAt = Time.time;
            }
            // always the fire head.
            icon.sprite = SasukeAssets.fireNatureIcon;
            icon.color = new UnityEngine.Color(1f, 1f, 1f, heated ? 1f : 0.35f);
            float fresh = Time.time - heatedAt;
            // the flare fades over 0.35 seconds and is squared before scaling: 0.175 seconds in,
            // flareT is 0.5, squared 0.25, so scale is 1.15; the moment heat arrives, it is 1.6.
            float flareT = fresh < flashDuration ? 1f - fresh / flashDuration : 0f;
            root.localScale = Vector3.one * UnityEngine.Mathf.Lerp(1f, flashScale, flareT * flareT);
            // no heat leaves the label empty; on a peer that is not the server, 255 or more gets a
            // trailing plus.
            if (heatLabel)
                heatLabel.text = heat <= 0 ? ""
                    : heat >= 255 && !UnityEngine.Networking.NetworkServer.active ? "×" + heat + "+"
                    : "×" + heat;
        }

        // built once, into the HUD's main container.
        // fails quietly until the container and the icons are there.
        bool Build()
        {
            // both nature icons must be loaded, though Update draws only the fire one.
            if (!hud || !hud.mainContainer || !SasukeAssets.fireNatureIcon || !SasukeAssets.lightningNatureIcon) return false;

            var row = new GameObject("SasukeNatureHud", typeof(RectTransform));
            root = row.GetComponent<RectTransform>();
            root.SetParent(hud.mainContainer.transform, false);
            root.anchorMin = root.anchorMax = new Vector2(0.5f, 0.5f);
            root.pivot = new Vector2(0.5f, 0.5f);
            root.anchoredPosition = offset;
            root.sizeDelta = new Vector2(size, size);
            // the canvas group makes the widget ignore clicks and raycasts.
            var group = row.AddComponent<UnityEngine.CanvasGroup>();
            group.interactable = false;
            group.blocksRaycasts = false;
            group.alpha = 0.9f;

            icon = row.AddComponent<UnityEngine.UI.Image>();
            icon.raycastTarget = false;
            icon.preserveAspect = true;

            // copies the font of the first text in the HUD, inactive ones included; without one,
            // the label keeps its default font.
            var style = hud.GetComponentInChildren<TextMeshProUGUI>(true);
            var heatRow = new GameObject("SasukeHeatLabel", typeof(RectTransform));
            RectTransform heatRect = heatRow.GetComponent<RectTransform>();
            heatRect.SetParent(root, false);
            heatRect.anchorMin = heatRect.anchorMax = new Vector2(1f, 0.5f);
            heatRect.pivot = new Vector2(0f, 0.5f);
            heatRect.anchoredPosition = new Vector2(4f, 0f);
            heatRect.sizeDelta = new Vector2(80f, size);
            heatLabel = heatRow.AddComponent<TextMeshProUGUI>();
            if (style) heatLabel.font = style.font;
            heatLabel.fontSize = 18f;
            heatLabel.fontStyle = FontStyles.Bold;
            heatLabel.alignment = TextAlignmentOptions.MidlineLeft;
            heatLabel.color = new UnityEngine.Color(1f, 0.62f, 0.25f);
            heatLabel.raycastTarget = false;
            heatLabel.enableWordWrapping = false;

            return true;
        }
    }
}
