/*
 * Defines the mastery achievement that unlocks the Naruto outfit skin, judged by the base mastery
 * class from the required body name and difficulty coefficient. Its Unlockable method creates the
 * UnlockableDef on the first call, caches it, and adds English and Spanish texts under the
 * ACHIEVEMENT_ token built from the identifier.
 */
using BepInEx.Configuration;
using RoR2;
using RoR2.Achievements;
using SasukeShippudenMod.Modules;
using SasukeShippudenMod.Modules.Achievements;
using System;
using UnityEngine;
using Language = SasukeShippudenMod.Modules.Language;

namespace SasukeShippudenMod.Survivors.SasukeShippuden
{
    [RegisterAchievement(identifier, unlockableIdentifier, null, 10, null)]
    public class SasukeMastery : BaseMasteryAchievement
    {
        public const string identifier = "QuaneniaSasukeShippudenClearGameMonsoon";
        public const string unlockableIdentifier = "Skins.Quanenia.SasukeShippuden.Mastery";

        public override string RequiredCharacterBody => "SasukeShippudenBody";
        /// <summary>
        /// 3 is the coefficient the description ties to Monsoon.
        /// </summary>
        public override float RequiredDifficultyCoefficient => 3;

        private static UnlockableDef unlockable;

        public static UnlockableDef Unlockable(string skinNameToken, Sprite icon)
        {
            // Later calls, including a repeated skin setup, get the same def back and add no
            // texts.
            if (unlockable) return unlockable;
            unlockable = Content.CreateAndAddUnlockbleDef(unlockableIdentifier, skinNameToken, icon);
            var token = "ACHIEVEMENT_" + identifier.ToUpperInvariant();
            Language.Add(token + "_NAME", "Sasuke (Shippuden): Mastery");
            Language.Add(token + "_DESCRIPTION", "As Sasuke (Shippuden), beat the game or obliterate on Monsoon.");
            foreach (var language in new[] { "es-419", "es-ES" })
            {
                Language.Add(token + "_NAME", "Sasuke (Shippuden): Maestría", language);
                Language.Add(token + "_DESCRIPTION", "Con Sasuke (Shippuden), completa el juego o destrúyete en Monzón.", language);
            }
            return unlockable;
        }
    }
}
