/*
 * Declares the mastery achievement for the SasukeShippudenBody character. It also lazily builds
 * the unlockable that the achievement rewards, and registers the achievement's name and
 * description text in English and in two Spanish locales. The skin setup requests that unlockable
 * through Unlockable, so the definition and the strings are created on that first request.
 */
using SasukeShippudenMod.Modules;
using SasukeShippudenMod.Modules.Achievements;
using UnityEngine;

namespace SasukeShippudenMod.Survivors.SasukeShippuden
{
    /// <summary>
    /// These two strings must equal identifier and unlockableIdentifier below, because the language
    /// keys are built from identifier.
    /// </summary>
    [RoR2.RegisterAchievement("QuaneniaSasukeShippudenClearGameMonsoon",
                              "Skins.Quanenia.SasukeShippuden.Mastery",
                              null,
                              10u,
                              null)]
    public class SasukeMastery : BaseMasteryAchievement
    {
        public const string identifier = "QuaneniaSasukeShippudenClearGameMonsoon";
        public const string unlockableIdentifier = "Skins.Quanenia.SasukeShippuden.Mastery";

        private static RoR2.UnlockableDef unlockable;

        public override string RequiredCharacterBody => "SasukeShippudenBody";
        public override float RequiredDifficultyCoefficient => 3f;

        public static RoR2.UnlockableDef Unlockable(string skinNameToken, Sprite icon)
        {
            // The definition is cached. Once it is created, later calls return it unchanged and
            // ignore their token and icon, so the first caller decides both.
            if (unlockable)
                return unlockable;

            unlockable = Content.CreateAndAddUnlockbleDef((string)SasukeMastery.unlockableIdentifier,
                                                          skinNameToken,
                                                          icon);

            // For example, the key becomes ACHIEVEMENT_QUANENIASASUKESHIPPUDENCLEARGAMEMONSOON,
            // which then takes _NAME or _DESCRIPTION.
            string key = ("ACHIEVEMENT_" + SasukeMastery.identifier.ToUpperInvariant());
            Language.Add(key + "_NAME", "Sasuke (Shippuden): Mastery");
            Language.Add(key + "_DESCRIPTION", "As Sasuke (Shippuden), beat the game or obliterate on Monsoon.");

            foreach (string lang in new[] { "es-419", "es-ES" })
            {
                Language.Add(key + "_NAME", "Sasuke (Shippuden): Maestría", lang);
                Language.Add(key + "_DESCRIPTION", "Con Sasuke (Shippuden), completa el juego o destrúyete en Monzón.", lang);
            }

            return unlockable;
        }
    }
}
