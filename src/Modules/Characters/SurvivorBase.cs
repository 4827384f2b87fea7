using R2API;
using RoR2;
using UnityEngine;

namespace SasukeShippudenMod.Modules.Characters
{
    /// <summary>
    /// A character the player can pick: besides the body, a display prefab for character select,
    /// an AI master and a SurvivorDef.
    /// </summary>
    public abstract class SurvivorBase<T> : CharacterBase<T> where T : SurvivorBase<T>
    {
        // The name the subclass gives its AI master.
        public abstract string masterName { get; }

        public abstract string displayPrefabName { get; }

        // Token keys are this prefix plus NAME, DESCRIPTION, OUTRO_FLAVOR and OUTRO_FAILURE.
        public abstract string survivorTokenPrefix { get; }

        // Null when the survivor is unlocked from the start.
        public abstract UnlockableDef characterUnlockableDef { get; }

        public abstract GameObject displayPrefab { get; protected set; }

        public override void InitializeCharacter()
        {
            base.InitializeCharacter();

            CreateDisplayPrefab();
            RegisterSurvivor();
        }

        void CreateDisplayPrefab()
        {
            // The display is optional: without one in the bundle, character select shows none.
            GameObject display = assetBundle.LoadAsset<GameObject>(displayPrefabName);
            if (!display) return;
            displayPrefab = PrefabAPI.InstantiateClone(display, displayPrefabName, false);
            SetupCharacterModel(displayPrefab, null, rendererInfos);
        }

        void RegisterSurvivor()
        {
            BodyInfo info = bodyInfo;
            SurvivorDef survivorDef = ScriptableObject.CreateInstance<SurvivorDef>();
            survivorDef.cachedName = bodyName;
            survivorDef.bodyPrefab = bodyPrefab;
            survivorDef.displayPrefab = displayPrefab;
            survivorDef.primaryColor = info.bodyColor;
            survivorDef.displayNameToken = survivorTokenPrefix + "NAME";
            survivorDef.descriptionToken = survivorTokenPrefix + "DESCRIPTION";
            survivorDef.outroFlavorToken = survivorTokenPrefix + "OUTRO_FLAVOR";
            survivorDef.mainEndingEscapeFailureFlavorToken = survivorTokenPrefix + "OUTRO_FAILURE";
            survivorDef.desiredSortPosition = info.sortPosition;
            survivorDef.unlockableDef = characterUnlockableDef;

            Content.AddSurvivorDef(survivorDef);
        }
    }
}
