/*
 * Builds Sasuke's three skins from the model's child objects and answers which children a body
 * should show. Init finds the outfit children through the model's ChildLocator, creates the
 * default, Naruto and Hebi SkinDefs, each showing its own outfit and hiding the other two, and
 * puts one shared array on the model's and the display's ModelSkinController. Worn and SealWorn
 * map a body's skin index onto the tables below, whose order must match the order of skins in
 * Init.
 */
using UnityEngine;
using RoR2;
using SasukeShippudenMod.Modules;

namespace SasukeShippudenMod.Survivors.SasukeShippuden
{
    // The hideable children of the model. The eyes stay worn on every skin; the skin
    // varies the outfit.
    public static class SasukeSkins
    {
        public const string Body = "SasukeShippudenBody";
        public const string Eyes = "SasukeShippudenEyes";
        public const string NarutoOutfit = "SasukeSkinBody";
        public const string Hebi = "SasukeSkinHebi";

        // The Cursed Seal transformation's meshes on the same character body.
        public const string SealBody = "CursedSealBody";
        public const string SealEyes = "CursedSealEyes";
        public const string SealHebi = "CursedSealHebi";
        /// <summary>
        /// Hebi's index; it matches Hebi's row in worn and its place in the skins array Init
        /// builds.
        /// </summary>
        private const int hebiSkin = 2;

        public static readonly string[] all =
        {
            Body, Eyes, NarutoOutfit, Hebi
        };
        public static readonly string[] seal =
        {
            SealBody, SealEyes, SealHebi
        };
        // What each skin wears: index 0 default (Body + Eyes), 1 Naruto Shippuden outfit
        // (outfit + Eyes), 2 Hebi (Hebi + Eyes).
        private static readonly string[][] worn =
        {
            new[] { Body, Eyes },
            new[] { NarutoOutfit, Eyes },
            new[] { Hebi, Eyes }
        };
        // Cursed Seal forms: the seal body over the seal eyes.
        private static readonly string[] sealWorn = { SealBody, SealEyes };
        private static readonly string[] sealWornHebi = { SealHebi, SealEyes };
        /// <summary>
        /// A null body, or a skin index that is negative after the cast or past the table's end,
        /// falls back to the default row; for example, index 5 gives Body and Eyes.
        /// </summary>
        public static string[] Worn(CharacterBody body)
        {
            int skin = body ? (int)body.skinIndex : 0;
            return skin >= 0 && skin < worn.Length ? worn[skin] : worn[0];
        }
        /// <summary>
        /// A null body takes the default seal meshes.
        /// </summary>
        public static string[] SealWorn(CharacterBody body)
        {
            // Hebi's seal skin is its own swap; every other skin keeps the default one.
            return body && body.skinIndex == hebiSkin ? sealWornHebi : sealWorn;
        }

        public static SkinDef[] skins;

        public static void Init(CharacterModel model, GameObject display, Sprite defaultIcon)
        {
            ChildLocator children = model.GetComponent<ChildLocator>();
            // FindChild must find every outfit name used below; a missing child makes this throw
            // when .gameObject is read.
            GameObject Part(string name) => children.FindChild(name).gameObject;

            // Eyes appear in no list, so no skin changes them; the default skin passes no
            // unlockable.
            SkinDef defaultSkin = Skins.CreateSkinDef("DEFAULT_SKIN", defaultIcon,
                model.baseRendererInfos, model.gameObject,
                new[] { Part(Body) },
                new[] { Part(NarutoOutfit), Part(Hebi) },
                null);

            string narutoToken = "QUANENIA_SASUKESHIPPUDEN_SKIN_NARUTO_NAME";
            Sprite narutoIcon = Skins.CreateSkinIcon(
                new Color(1f, 0.55f, 0.15f), new Color(0.15f, 0.15f, 0.2f),
                new Color(0.12f, 0.14f, 0.3f), new Color(0.95f, 0.45f, 0.1f));
            // Each locked skin's name token doubles as its unlockable's name token, and because
            // the Unlockable methods cache, a repeated Init reuses the same defs.
            SkinDef narutoSkin = Skins.CreateSkinDef(narutoToken, narutoIcon,
                model.baseRendererInfos, model.gameObject,
                new[] { Part(NarutoOutfit) },
                new[] { Part(Body), Part(Hebi) },
                SasukeMastery.Unlockable(narutoToken, narutoIcon));

            string hebiToken = "QUANENIA_SASUKESHIPPUDEN_SKIN_HEBI_NAME";
            Sprite hebiIcon = Skins.CreateSkinIcon(
                new Color(0.45f, 0.44f, 0.56f), new Color(0.9f, 0.88f, 0.9f),
                new Color(0.12f, 0.14f, 0.3f), new Color(0.56f, 0.44f, 0.64f));
            SkinDef hebiSkin = Skins.CreateSkinDef(hebiToken, hebiIcon,
                model.baseRendererInfos, model.gameObject,
                new[] { Part(Hebi) },
                new[] { Part(Body), Part(NarutoOutfit) },
                SasukeFalseSon.Unlockable(hebiToken, hebiIcon));

            skins = new[] { defaultSkin, narutoSkin, hebiSkin };
            // The model gets a new controller on each call, while the display reuses an existing
            // controller and adds one only when it has none.
            model.gameObject.AddComponent<ModelSkinController>().skins = skins;

            ModelSkinController displayController = display.GetComponent<ModelSkinController>();
            if (!displayController) displayController = display.AddComponent<ModelSkinController>();
            displayController.skins = skins;
        }
    }
}
