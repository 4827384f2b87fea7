// Stand-in for the game (RoR2)'s RoR2.UI.HUD: the members the mod calls, not the real library.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace RoR2.UI
{
    /// <summary>
    /// The game's HUD. Inert: the parts are stored only, nothing is drawn. Run.Start opens one for
    /// the local player (<see cref="Open"/>): a main container holding the skill bar, four skill
    /// icons in a row 120 apart (primary, secondary, utility, special) with their parts, as the
    /// game's HUD prefab has them; its Awake runs the hooks. It shows its target master's body.
    /// Every enabled one is listed.
    /// </summary>
    public partial class HUD : MonoBehaviour
    {
        private static readonly List<HUD> instancesList = new List<HUD>();

        public static ReadOnlyCollection<HUD> readOnlyInstanceList { get; } = new ReadOnlyCollection<HUD>(instancesList);

        public GameObject mainContainer;
        public SkillIcon[] skillIcons;
        private CharacterMaster targetMaster;

        public GameObject targetBodyObject => targetMaster ? targetMaster.GetBodyObject() : null;

        // Built inactive and then woken, as an instantiated prefab wakes with its fields set.
        internal static HUD Open(CharacterMaster target)
        {
            GameObject root = new GameObject("HUDSimple", typeof(RectTransform));
            root.SetActive(false);
            HUD hud = root.AddComponent<HUD>();
            hud.targetMaster = target;
            hud.mainContainer = Part(root.transform, "MainContainer").gameObject;
            Transform bar = Part(hud.mainContainer.transform, "SkillIconContainer");
            hud.skillIcons = new SkillIcon[4];
            for (int i = 0; i < 4; i++) hud.skillIcons[i] = Icon(bar, i);
            root.SetActive(true);
            return hud;
        }

        // A skill icon's parts; a ready skill shows no sweep, ready mark or flash.
        private static SkillIcon Icon(Transform bar, int index)
        {
            Transform slot = Part(bar, "Skill" + (index + 1));
            slot.localPosition = new Vector3(120f * index, 0f, 0f);
            SkillIcon icon = slot.gameObject.AddComponent<SkillIcon>();
            icon.iconImage = Part(slot, "IconImage").gameObject.AddComponent<Image>();
            icon.cooldownRemapPanel = Part(slot, "CooldownPanel").gameObject.AddComponent<RawImage>();
            icon.cooldownRemapPanel.enabled = false;
            icon.cooldownText = Part(slot, "CooldownText").gameObject.AddComponent<TextMeshProUGUI>();
            icon.stockText = Part(slot, "StockText").gameObject.AddComponent<TextMeshProUGUI>();
            icon.isReadyPanelObject = Part(slot, "IsReadyPanel").gameObject;
            icon.isReadyPanelObject.AddComponent<Image>();
            icon.isReadyPanelObject.SetActive(false);
            icon.flashPanelObject = Part(slot, "FlashPanel").gameObject;
            icon.flashPanelObject.AddComponent<Image>();
            icon.flashPanelObject.SetActive(false);
            icon.tooltipProvider = slot.gameObject.AddComponent<TooltipProvider>();
            GameObject key = Part(slot, "SkillKeyText").gameObject;
            key.AddComponent<TextMeshProUGUI>();
            key.AddComponent<InputBindingDisplayController>();
            return icon;
        }

        private static Transform Part(Transform parent, string name)
        {
            Transform part = new GameObject(name, typeof(RectTransform)).transform;
            part.SetParent(parent, false);
            return part;
        }

        private void OnEnable()
        {
            if (!instancesList.Contains(this)) instancesList.Add(this);
        }

        private void OnDisable()
        {
            instancesList.Remove(this);
        }
    }
}
