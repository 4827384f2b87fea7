/*
 * Defines the three selectable skins and maps a body's chosen skin to the names of the model parts
 * it wears, both for the normal look and for a cursed-seal look. Init builds the default,
 * Naruto-outfit and Hebi SkinDefs from child parts of the model. It then attaches the same array
 * to the model and its display. The order of that array is the skin index that Worn and SealWorn
 * later read, so all three must stay aligned.
 */
using RoR2;
using RoR2.ContentManagement;
using UnityEngine;
using SasukeShippudenMod.Modules;

namespace SasukeShippudenMod.Survivors.SasukeShippuden
{
    public static class SasukeSkins
    {
        public const string Body = "SasukeShippudenBody";
        public const string Eyes = "SasukeShippudenEyes";
        public const string NarutoOutfit = "SasukeSkinBody";
        public const string Hebi = "SasukeSkinHebi";
        public static readonly string[] all = new[] { SasukeSkins.Body, SasukeSkins.Eyes, SasukeSkins.NarutoOutfit, SasukeSkins.Hebi };

        /// <summary>
        /// Row i holds the parts for skin index i, in the same order as the skins array built in
        /// Init: default, Naruto outfit, Hebi.
        /// </summary>
        private static readonly string[][] worn = new[]
        {
            new[] { SasukeSkins.Body, SasukeSkins.Eyes },
            new[] { SasukeSkins.NarutoOutfit, SasukeSkins.Eyes },
            new[] { SasukeSkins.Hebi, SasukeSkins.Eyes },
        };

        public static string[] Worn(CharacterBody body)
        {
            // A null or destroyed body falls back to index 0. The int cast plus the range check
            // send any index outside 0 to 2 to the default row. For example, skinIndex 1 gives
            // NarutoOutfit and Eyes, while 7 gives Body and Eyes.
            int index = (body ? (int)body.skinIndex : 0);
            return ((index >= 0 && index < SasukeSkins.worn.Length) ? SasukeSkins.worn[index] : SasukeSkins.worn[0]);
        }

        public const string SealBody = "CursedSealBody";
        public const string SealEyes = "CursedSealEyes";
        public const string SealHebi = "CursedSealHebi";
        private static readonly string[] sealWorn = new[] { SasukeSkins.SealBody, SasukeSkins.SealEyes };
        private static readonly string[] sealWornHebi = new[] { SasukeSkins.SealHebi, SasukeSkins.SealEyes };
        public static readonly string[] seal = new[] { SasukeSkins.SealBody, SasukeSkins.SealEyes, SasukeSkins.SealHebi };

        // skin index 2 is the Hebi skin.
        private const int hebiSkin = 2;
        public static string[] SealWorn(CharacterBody body)
        {
            // Only the Hebi skin has its own seal body. The default and Naruto skins, and a null
            // body, all get SealBody with SealEyes.
            return (body && body.skinIndex == hebiSkin ? sealWornHebi : sealWorn);
        }

        public static SkinDef[] skins;

        public static void Init(CharacterModel model, GameObject display, Sprite defaultIcon)
        {
            ChildLocator children = model.GetComponent<ChildLocator>();
            // Each name must resolve to a child in the model's ChildLocator, because the result is
            // dereferenced without a check.
            GameObject Part(string name) => children.FindChild(name).gameObject;

            // Each skin names one outfit part in the first array and the other two outfits in the
            // second. Eyes is in neither array, so no skin changes it. The default skin passes
            // null and needs no unlockable.
            SkinDef defaultSkin = Skins.CreateSkinDef("DEFAULT_SKIN",
                                                      defaultIcon,
                                                      model.baseRendererInfos,
                                                      model.gameObject,
                                                      new[] { Part(SasukeSkins.Body) },
                                                      new[] { Part(SasukeSkins.NarutoOutfit), Part(SasukeSkins.Hebi) },
                                                      null);

            string narutoSkinNameToken = "QUANENIA_SASUKESHIPPUDEN_SKIN_NARUTO_NAME";
            Sprite narutoIcon = Skins.CreateSkinIcon(new Color(1.00f, 0.55f, 0.15f),
                                                     new Color(0.15f, 0.15f, 0.20f),
                                                     new Color(0.12f, 0.14f, 0.30f),
                                                     new Color(0.95f, 0.45f, 0.10f));
            // This call to SasukeMastery.Unlockable is what first creates the mastery unlockable
            // and its strings, using this token and icon.
            SkinDef narutoSkin = Skins.CreateSkinDef(narutoSkinNameToken,
                                                     narutoIcon,
                                                     model.baseRendererInfos,
                                                     model.gameObject,
                                                     new[] { Part(SasukeSkins.NarutoOutfit) },
                                                     new[] { Part(SasukeSkins.Body), Part(SasukeSkins.Hebi) },
                                                     SasukeMastery.Unlockable(narutoSkinNameToken, narutoIcon));

            string hebiSkinNameToken = "QUANENIA_SASUKESHIPPUDEN_SKIN_HEBI_NAME";
            Sprite hebiIcon = Skins.CreateSkinIcon(new Color(0.45f, 0.44f, 0.56f),
                                                   new Color(0.90f, 0.88f, 0.90f),
                                                   new Color(0.12f, 0.14f, 0.30f),
                                                   new Color(0.56f, 0.44f, 0.64f));
            SkinDef hebiSkin = Skins.CreateSkinDef(hebiSkinNameToken,
                                                   hebiIcon,
                                                   model.baseRendererInfos,
                                                   model.gameObject,
                                                   new[] { Part(SasukeSkins.Hebi) },
                                                   new[] { Part(SasukeSkins.Body), Part(SasukeSkins.NarutoOutfit) },
                                                   SasukeFalseSon.Unlockable(hebiSkinNameToken, hebiIcon));

            // This order sets the skin index: 0 default, 1 Naruto, 2 Hebi, matching the worn rows
            // and hebiSkin.
            SasukeSkins.skins = new[] { defaultSkin, narutoSkin, hebiSkin };
            model.gameObject.AddComponent<ModelSkinController>().skins = SasukeSkins.skins;

            // An existing controller on the display is reused if present. Both controllers end up
            // sharing this one array.
            ModelSkinController displayController = display.GetComponent<ModelSkinController>();
            if (!displayController)
                displayController = display.AddComponent<ModelSkinController>();

            displayController.skins = SasukeSkins.skins;
        }
    }
}
