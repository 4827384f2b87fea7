/*
 * Defines the achievement that unlocks the Hebi skin for SasukeShippudenBody by defeating the
 * False Son. The client side asks the server to track progress only while the required body is in
 * play. The nested server achievement subscribes to the False Son death event on install,
 * unsubscribes on uninstall, and calls Grant each time the event fires.
 */
using RoR2;
using RoR2.Achievements;
using SasukeShippudenMod.Modules;
using UnityEngine;

namespace SasukeShippudenMod.Survivors.SasukeShippuden
{
    [RegisterAchievement(identifier, unlockableIdentifier, null, 5, typeof(SasukeFalseSonServerAchievement))]
    public class SasukeFalseSon : BaseAchievement
    {
        public const string identifier = "QuaneniaSasukeShippudenClearMeridianEvent";
        public const string unlockableIdentifier = "Skins.Quanenia.SasukeShippuden.FalseSon";

        static UnlockableDef unlockable;

        public override BodyIndex LookUpRequiredBodyIndex()
        {
            return BodyCatalog.FindBodyIndex("SasukeShippudenBody");
        }

        public override void OnBodyRequirementMet()
        {
            base.OnBodyRequirementMet();
            // Tracking starts after the base handling runs and, on break, stops before it, so
            // server tracking is on only while the body requirement holds.
            SetServerTracked(true);
        }

        public override void OnBodyRequirementBroken()
        {
            SetServerTracked(false);
            base.OnBodyRequirementBroken();
        }

        /// <summary>
        /// Creates the unlockable and its name and description strings on the first call and caches
        /// it; later calls return the cached def and ignore both arguments.
        /// </summary>
        public static UnlockableDef Unlockable(string skinNameToken, Sprite icon)
        {
            if (unlockable)
            {
                return unlockable;
            }

            unlockable = Content.CreateAndAddUnlockbleDef(unlockableIdentifier, skinNameToken, icon);

            // The token is ACHIEVEMENT_ plus the upper-cased identifier, with _NAME and
            // _DESCRIPTION suffixes; the same keys then get Spanish text for both listed locales.
            string token = $"ACHIEVEMENT_{identifier.ToUpperInvariant()}";
            Modules.Language.Add($"{token}_NAME", "Sasuke (Shippuden): Hebi");
            Modules.Language.Add($"{token}_DESCRIPTION", "As Sasuke (Shippuden), defeat the False Son.");

            foreach (string language in new[] { "es-419", "es-ES" })
            {
                Modules.Language.Add($"{token}_NAME", "Sasuke (Shippuden): Hebi", language);
                Modules.Language.Add($"{token}_DESCRIPTION", "Con Sasuke (Shippuden), derrota al Falso Hijo.", language);
            }

            return unlockable;
        }

        private class SasukeFalseSonServerAchievement : BaseServerAchievement
        {
            public override void OnInstall()
            {
                base.OnInstall();
                EntityStates.FalseSonBoss.SkyJumpDeathState.falseSonDeathEvent += OnFalseSonDefeated;
            }

            public override void OnUninstall()
            {
                base.OnUninstall();
                EntityStates.FalseSonBoss.SkyJumpDeathState.falseSonDeathEvent -= OnFalseSonDefeated;
            }

            void OnFalseSonDefeated()
            {
                Grant();
            }
        }
    }
}
