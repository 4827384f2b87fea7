using KinematicCharacterController;
using RoR2;
using RoR2.UI;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SasukeShippudenMod.Forms {

	/// <summary>Adds a form icon to the skill bar: a copy of the special's icon, in its column and a slot above
	/// the icons, showing the gauge's charge.</summary>
	public class FormHud : MonoBehaviour {

		// Picture tint while the form can neither be entered nor is active.
		static readonly Color unusableColor = new Color(0.45f, 0.45f, 0.45f);

		public static void Init() {
			On.RoR2.UI.HUD.Awake += HUD_Awake;
		}

		static void HUD_Awake(On.RoR2.UI.HUD.orig_Awake orig, HUD self) {
			orig(self);
			self.gameObject.AddComponent<FormHud>().hud = self;
		}

		HUD hud;
		Transform panel;

		bool built;
		GameObject lastTarget;
		CharacterBody targetBody;

		FormDefinition definition;

		RectTransform root;
		SkillIcon source;
		Image picture;
		RawImage sweep;
		TextMeshProUGUI cooldownText;
		TextMeshProUGUI keyText;
		GameObject readyPanel;
		GameObject flashPanel;

		TooltipProvider tooltip;
		Image glow;
		bool wasUsable;
		// First frame after the target changed: takes the current state without flashing.
		bool primed;

		/// <summary>
		/// Re-reads the HUD's target every frame, because spectating or respawning can change the
		/// body without any event here.
		/// </summary>
		void Update() {
			GameObject target = hud ? hud.targetBodyObject : null;
			if (target != lastTarget) {
				lastTarget = target;
				targetBody = target ? target.GetComponent<CharacterBody>() : null;
				definition = FormController.DefinitionOf(targetBody);
				// A new target must not flash just because its form is already usable.
				primed = false;
			}

			// Bodies without a form definition get no slot. An already built slot is hidden, not
			// destroyed, so it can come back.
			if (definition == null) {
				if (root) root.gameObject.SetActive(false);
				return;
			}
			// Build runs only once a target with a definition is present, because the tooltip
			// setup reads that definition.
			if (!built && !Build()) return;

			root.gameObject.SetActive(true);
			// No visible icon means there is nothing to align against, so the slot keeps its last
			// position and is not updated this frame.
			if (!Place()) return;

			int gauge = targetBody.GetBuffCount(definition.gaugeBuff);
			// Clamped to 0..1, so a gauge above its maximum still reads as full.
			float charge = Mathf.Clamp01(gauge / definition.gaugeMax);
			bool transformed = targetBody.HasBuff(definition.formBuff);
			bool usable = !transformed && gauge >= definition.enterThreshold;
			bool full = gauge >= definition.gaugeMax;
			// Oscillates between 0 and 1 about every 0.785 s (a period of 2π/8). It uses unscaled
			// time so the glow keeps pulsing while the game is paused.
			float pulse = 0.5f + 0.5f * Mathf.Sin(Time.unscaledTime * 8f);

			if (!primed) { primed = true; wasUsable = usable; }
			// Flash and a sound when the form becomes usable.
			if (usable && !wasUsable) {
				if (flashPanel) flashPanel.SetActive(true);
				Util.PlaySound("Play_UI_cooldownRefresh", RoR2Application.instance.gameObject);
			}
			// Stored every frame so the flash fires only on the frame the form becomes usable.
			wasUsable = usable;

			// Reassigned every frame, but SetKey skips the text component when the label is
			// unchanged.
			SetKey(Modules.Config.KeyLabel(definition.key != null ? definition.key.Value.ToString() : "X", true) + FormMastery.HudSuffix(targetBody));
			if (tooltip) tooltip.overrideBodyText = FormMastery.Tooltip(targetBody, definition);

			picture.enabled = true;
			picture.sprite = definition.icon;
			picture.color = (transformed || usable) ? Color.white : unusableColor;

			if (readyPanel) readyPanel.SetActive(usable);
			if (sweep) {
				// Hidden once the gauge is full.
				sweep.enabled = charge < 1f;
				sweep.color = new Color(1f, 1f, 1f, charge);
			}
			// Shows the charge as a whole percent (a charge of 0.374 shows "37"). It is blank when
			// the gauge is full and the form is not active.
			if (cooldownText) cooldownText.text = (full && !transformed) ? "" : Mathf.RoundToInt(100f * charge).ToString();

			if (glow) {
				Color g = definition.color;
				// Steady while transformed, pulsing between 0.3 and 0.85 while full, and otherwise
				// invisible.
				g.a = transformed ? 0.6f : (full ? Mathf.Lerp(0.3f, 0.85f, pulse) : 0f);
				glow.color = g;
				glow.enabled = g.a > 0f;
			}
		}

		// TextMeshProUGUI re-parses its string on assignment.
		void SetKey(string text) {
			if (keyText && text != key) { key = text; keyText.text = text; }
		}
		string key;

		// An enlarged, disabled image placed at the picture's sibling index, so it draws behind the picture.
		static Image Glow(Image picture) {
			RectTransform r = picture.rectTransform;
			RectTransform rect = new GameObject("FormGlow", typeof(RectTransform)).GetComponent<RectTransform>();
			rect.SetParent(r.parent, false);
			rect.gameObject.AddComponent<LayoutElement>().ignoreLayout = true;
			// Taking the picture's index pushes the picture one place later, so the glow is drawn
			// first.
			rect.SetSiblingIndex(r.GetSiblingIndex());
			rect.anchorMin = r.anchorMin;
			rect.anchorMax = r.anchorMax;
			rect.pivot = r.pivot;
			rect.anchoredPosition = r.anchoredPosition;
			// For example, a 100-unit picture grows by 12 units on each side, 24 in total.
			float margin = r.rect.height * glowMargin;
			rect.sizeDelta = r.sizeDelta + new Vector2(margin, margin) * 2f;
			rect.localRotation = r.localRotation;
			rect.localScale = r.localScale;
			Image image = rect.gameObject.AddComponent<Image>();
			image.raycastTarget = false;
			image.enabled = false;
			return image;
		}

		// The deepest common ancestor of all the icons: keeps climbing until one parent holds every icon.
		static Transform IconsPanel(SkillIcon[] icons) {
			Transform found = icons[0].transform.parent;
			while (found && !Array.TrueForAll(icons, icon => !icon || icon.transform.IsChildOf(found))) found = found.parent;
			return found;
		}

		// Offset above the top of the highest visible icon, in icon heights.
		const float slotGap = 0.75f;

		readonly Vector3[] corners = new Vector3[4];

		// The transform is read off the source icon rather than hard-coded, so a patch that moves the icons takes this along with them.
		bool Place() {
			// Bounds are gathered in the shared panel's space, so icons under different parents
			// can be compared.
			float top = float.MinValue, height = 0f;
			foreach (SkillIcon icon in hud.skillIcons) {
				if (!icon || !icon.gameObject.activeInHierarchy) continue;
				PictureBounds(icon, panel, out Vector3 bl, out Vector3 tr);
				top = Mathf.Max(top, tr.y);
				height = Mathf.Max(height, tr.y - bl.y);
			}
			if (height <= 0f) return false;

			float slot = top + height * slotGap;
			Transform src = source.transform;
			Transform parent = src.parent;
			PictureBounds(source, panel, out Vector3 here, out _);
			// Only the vertical offset is converted into the source's parent space. The x stays at
			// the special's column, so the slot sits straight above it.
			Vector3 fromHere = parent.InverseTransformPoint(panel.TransformPoint(here));
			Vector3 toSlot = parent.InverseTransformPoint(panel.TransformPoint(new Vector3(here.x, slot, here.z)));
			root.localRotation = src.localRotation;
			root.localScale = src.localScale;
			root.localPosition = src.localPosition + (toSlot - fromHere);
			return true;
		}

		// Bounds of the icon's picture (or the icon itself without one), in the given parent's space.
		void PictureBounds(SkillIcon icon, Transform parent, out Vector3 bottomLeft, out Vector3 topRight) {
			RectTransform picture = icon.iconImage ? icon.iconImage.rectTransform : (RectTransform)icon.transform;
			picture.GetWorldCorners(corners);
			bottomLeft = parent.InverseTransformPoint(corners[0]);
			topRight = parent.InverseTransformPoint(corners[2]);
		}

		bool Build() {
			SkillIcon[] icons = hud ? hud.skillIcons : null;
			// skillIcons[3] is the special, the icon that gets copied.
			if (icons == null || icons.Length < 4 || !icons[0] || !icons[3]) return false;

			panel = IconsPanel(icons);
			if (!panel) return false;

			source = icons[3];
			// Placed under the special's parent so it inherits the same scale and canvas.
			GameObject clone = UnityEngine.Object.Instantiate(source.gameObject, source.transform.parent, false);
			clone.name = "FormSlot";
			LayoutElement element = clone.GetComponent<LayoutElement>();
			if (!element) element = clone.AddComponent<LayoutElement>();
			// Keeps the parent's layout group from moving the clone; Place positions it by hand.
			element.ignoreLayout = true;

			// The clone's own SkillIcon would keep driving its parts: take them over and remove it.
			SkillIcon fake = clone.GetComponent<SkillIcon>();
			if (!fake) {
				UnityEngine.Object.Destroy(clone);
				return false;
			}
			root = (RectTransform)clone.transform;
			picture = fake.iconImage;
			sweep = fake.cooldownRemapPanel;
			cooldownText = fake.cooldownText;
			readyPanel = fake.isReadyPanelObject;
			flashPanel = fake.flashPanelObject;
			tooltip = fake.tooltipProvider ? fake.tooltipProvider : clone.GetComponentInChildren<TooltipProvider>(true);
			// The form has no stock count.
			if (fake.stockText) fake.stockText.gameObject.SetActive(false);

			// Destroy takes effect at the end of the frame, so the skill is cleared first to stop
			// a last update from touching the parts.
			fake.targetSkill = null;
			UnityEngine.Object.Destroy(fake);

			// The binding displays would overwrite the key label: the first one's text becomes ours, and they are removed.
			foreach (InputBindingDisplayController binding in clone.GetComponentsInChildren<InputBindingDisplayController>(true)) {
				// The first display that has a text component supplies the key label.
				if (!keyText) keyText = binding.GetComponent<TextMeshProUGUI>();
				UnityEngine.Object.Destroy(binding);
			}
			if (!picture) return false;

			if (tooltip) {
				tooltip.titleToken = definition.nameToken;
				tooltip.bodyToken = definition.descriptionToken;
				tooltip.titleColor = definition.color;
			}

			glow = Glow(picture);

			built = true;
			return true;
		}

		// The glow's margin around the picture, as a fraction of the picture's height.
		const float glowMargin = 0.12f;
	}
}
