/*
 * Defines the achievement that unlocks the Hebi skin. While the local user plays
 * SasukeShippudenBody, the client asks the server to track it, and the nested server tracker then
 * subscribes to the False Son death event and grants on it. The static Unlockable method builds
 * the skin's UnlockableDef once and registers the achievement's texts in English and two Spanish
 * locales.
 */
using BepInEx.Configuration;
using RoR2.Achievements;
using SasukeShippudenMod.Modules;
using SasukeShippudenMod.Modules.Achievements;
using System;
using UnityEngine;
using EntityStates.FalseSonBoss;
using RoR2;
using Language = SasukeShippudenMod.Modules.Language;

namespace SasukeShippudenMod.Survivors.SasukeShippuden
{
    /// <summary>
    /// The null third argument means no prerequisite achievement, and the last argument names the
    /// nested tracker type the server installs for tracked users.
    /// </summary>
    [RegisterAchievement(identifier, unlockableIdentifier, null, 5, typeof(SasukeFalseSonServerAchievement))]
    public class SasukeFalseSon : BaseAchievement
    {
        public const string identifier = "QuaneniaSasukeShippudenClearMeridianEvent";
        public const string unlockableIdentifier = "Skins.Quanenia.SasukeShippuden.FalseSon";

        private static UnlockableDef unlockable;

        public override BodyIndex LookUpRequiredBodyIndex()
        {
            return BodyCatalog.FindBodyIndex("SasukeShippudenBody");
        }

        /// <summary>
        /// Tracking is switched on only after the base bookkeeping runs, and
        /// OnBodyRequirementBroken switches it off first, so the server tracker exists only while
        /// the user is on this body.
        /// </summary>
        public override void OnBodyRequirementMet()
        {
            base.OnBodyRequirementMet();
            base.SetServerTracked(true);
        }

        public override void OnBodyRequirementBroken()
        {
            base.SetServerTracked(false);
            base.OnBodyRequirementBroken();
        }

        public static UnlockableDef Unlockable(string skinNameToken, Sprite icon)
        {
            // The cached def short-circuits later calls, so the texts below are added only on the
            // first call.
            if (unlockable) return unlockable;
            unlockable = Content.CreateAndAddUnlockbleDef(unlockableIdentifier, skinNameToken, icon);
            // For example, this gives "ACHIEVEMENT_QUANENIASASUKESHIPPUDENCLEARMERIDIANEVENT_NAME"
            // and "..._DESCRIPTION".
            var token = "ACHIEVEMENT_" + identifier.ToUpperInvariant();
            Language.Add(token + "_NAME", "Sasuke (Shippuden): Hebi");
            Language.Add(token + "_DESCRIPTION", "As Sasuke (Shippuden), defeat the False Son.");
            foreach (var language in new[] { "es-419", "es-ES" })
            {
                Language.Add(token + "_NAME", "Sasuke (Shippuden): Hebi", language);
                Language.Add(token + "_DESCRIPTION", "Con Sasuke (Shippuden), derrota al Falso Hijo.", language);
            }
            return unlockable;
        }

        private class SasukeFalseSonServerAchievement : BaseServerAchievement
        {
            public override void OnInstall()
            {
                base.OnInstall();
                SkyJumpDeathState.falseSonDeathEvent += OnFalseSonDefeated;
            }

            public override void OnUninstall()
            {
                base.OnUninstall();
                SkyJumpDeathState.falseSonDeathEvent -= OnFalseSonDefeated;
            }

            /// <summary>
            /// Grants whenever the death event fires while this user is tracked; nothing here
            /// checks who landed the final blow.
            /// </summary>
            void OnFalseSonDefeated()
            {
                Grant();
            }
        }
    }
}
