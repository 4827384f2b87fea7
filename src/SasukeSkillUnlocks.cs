/*
 * Wires up two skill-unlock achievements that share one setup class. Init creates the Eiso and
 * Manda UnlockableDefs and their texts. The Lightning achievement listens to onSpecialCashed,
 * raised through SpecialCashed with the heat a Kirin cashed in, and the Orochimaru achievement
 * listens to every character death. Each achievement asks the server to track it only while the
 * user plays SasukeShippudenBody, and each server tracker subscribes on install and unsubscribes
 * on uninstall.
 */
using System;
using UnityEngine;
using RoR2;
using RoR2.Achievements;
using R2API;
using EntityStates;
using SasukeShippudenMod.Modules;
using Language = SasukeShippudenMod.Modules.Language;

namespace SasukeShippudenMod.Survivors.SasukeShippuden
{
    // The skill-unlock achievement pair: cashing enough heat with a single Kirin unlocks
    // Eiso, and killing a boss with the Cursed Seal awake unlocks Manda.
    internal static class SasukeSkillUnlocks
    {
        public static UnlockableDef eiso;
        public static UnlockableDef manda;

        /// <summary>
        /// A static event: a handler stays subscribed for the life of the game until it is removed,
        /// and its tracker stays referenced through it.
        /// </summary>
        public static event Action<CharacterBody, float> onSpecialCashed;

        /// <summary>
        /// Passes the caster's body and the heat cashed to every subscriber; with no subscribers,
        /// as when no user is tracked, it does nothing.
        /// </summary>
        public static void SpecialCashed(CharacterBody body, float heat)
        {
            if (onSpecialCashed != null) onSpecialCashed(body, heat);
        }

        /// <summary>
        /// Unlike the skin Unlockable methods, nothing here caches, so a second call hands both
        /// definitions to Content.CreateAndAddUnlockbleDef again.
        /// </summary>
        public static void Init(Sprite eisoIcon, Sprite mandaIcon)
        {
            eiso = Content.CreateAndAddUnlockbleDef(
                SasukeLightningAchievement.unlockableIdentifier,
                "QUANENIA_SASUKESHIPPUDEN_SPECIAL_EISO_NAME",
                eisoIcon);
            manda = Content.CreateAndAddUnlockbleDef(
                SasukeOrochimaruAchievement.unlockableIdentifier,
                "QUANENIA_SASUKESHIPPUDEN_UTILITY_MANDA_NAME",
                mandaIcon);

            // The requirement constant is joined into the text, so with 50 the English line reads
            // "cash in 50 heat with a single Kirin."
            Texts(SasukeLightningAchievement.identifier,
                "Sasuke (Shippuden): Taming the Lightning",
                "As Sasuke (Shippuden), cash in " + SasukeLightningAchievement.requirement + " heat with a single Kirin.",
                "Sasuke (Shippuden): Domar el rayo",
                "Con Sasuke (Shippuden), cobra " + SasukeLightningAchievement.requirement + " de calor con un solo Kirin.");
            Texts(SasukeOrochimaruAchievement.identifier,
                "Sasuke (Shippuden): Orochimaru's Power",
                "As Sasuke (Shippuden), kill a boss with the Cursed Seal awake.",
                "Sasuke (Shippuden): El poder de Orochimaru",
                "Con Sasuke (Shippuden), mata a un jefe con el Sello Maldito despierto.");
        }

        /// <summary>
        /// Adds the name and description under the ACHIEVEMENT_ token for the default language,
        /// then the Spanish pair for both es-419 and es-ES.
        /// </summary>
        private static void Texts(string identifier, string name, string description, string spanishName, string spanishDescription)
        {
            // For example, "QuaneniaSasukeShippudenLightning" gives
            // "ACHIEVEMENT_QUANENIASASUKESHIPPUDENLIGHTNING_NAME".
            string token = "ACHIEVEMENT_" + identifier.ToUpperInvariant();
            Language.Add(token + "_NAME", name);
            Language.Add(token + "_DESCRIPTION", description);
            foreach (string language in new[] { "es-419", "es-ES" })
            {
                Language.Add(token + "_NAME", spanishName, language);
                Language.Add(token + "_DESCRIPTION", spanishDescription, language);
            }
        }
    }

    [RegisterAchievement(identifier, unlockableIdentifier, null, 3, typeof(ServerAchievement))]
    public class SasukeLightningAchievement : BaseAchievement
    {
        public const string identifier = "QuaneniaSasukeShippudenLightning";
        public const string unlockableIdentifier = "Skills.Quanenia.SasukeShippuden.Eiso";
        /// <summary>
        /// The threshold is inclusive because the grant check uses &gt;=, so exactly 50 heat grants
        /// and 49.9 does not.
        /// </summary>
        public const int requirement = 50;

        public override BodyIndex LookUpRequiredBodyIndex()
        {
            return BodyCatalog.FindBodyIndex("SasukeShippudenBody");
        }

        /// <summary>
        /// The server-tracked flag is set after the base call here and cleared before it when
        /// broken, the reverse order.
        /// </summary>
        public override void OnBodyRequirementMet()
        {
            base.OnBodyRequirementMet();
            SetServerTracked(true);
        }

        public override void OnBodyRequirementBroken()
        {
            SetServerTracked(false);
            base.OnBodyRequirementBroken();
        }

        private class ServerAchievement : BaseServerAchievement
        {
            public override void OnInstall()
            {
                base.OnInstall();
                SasukeSkillUnlocks.onSpecialCashed += OnSpecialCashed;
            }

            public override void OnUninstall()
            {
                // Unsubscribing mirrors OnInstall in reverse order, dropping the handler before
                // the base teardown.
                SasukeSkillUnlocks.onSpecialCashed -= OnSpecialCashed;
                base.OnUninstall();
            }

            void OnSpecialCashed(CharacterBody body, float heat)
            {
                // The master comparison limits the grant to this user's own body, and Unity's null
                // check on body and networkUser also rejects destroyed objects. For example,
                // another player's Kirin cashing 80 heat fails the master test.
                if (body && networkUser && body.master == networkUser.master
                    && heat >= SasukeLightningAchievement.requirement)
                {
                    Grant();
                }
            }
        }
    }

    [RegisterAchievement(identifier, unlockableIdentifier, null, 3, typeof(ServerAchievement))]
    public class SasukeOrochimaruAchievement : BaseAchievement
    {
        public const string identifier = "QuaneniaSasukeShippudenOrochimaru";
        public const string unlockableIdentifier = "Skills.Quanenia.SasukeShippuden.Manda";

        public override BodyIndex LookUpRequiredBodyIndex()
        {
            return BodyCatalog.FindBodyIndex("SasukeShippudenBody");
        }

        public override void OnBodyRequirementMet()
        {
            base.OnBodyRequirementMet();
            SetServerTracked(true);
        }

        public override void OnBodyRequirementBroken()
        {
            SetServerTracked(false);
            base.OnBodyRequirementBroken();
        }

        private class ServerAchievement : BaseServerAchievement
        {
            public override void OnInstall()
            {
                base.OnInstall();
                GlobalEventManager.onCharacterDeathGlobal += OnCharacterDeath;
            }

            public override void OnUninstall()
            {
                GlobalEventManager.onCharacterDeathGlobal -= OnCharacterDeath;
                base.OnUninstall();
            }

            void OnCharacterDeath(DamageReport report)
            {
                // Any missing piece returns early, as do kills credited to any other master and
                // victims that are neither boss nor champion; a victim that is only one of the two
                // still passes.
                if (report == null || !networkUser || !report.attackerMaster
                    || report.attackerMaster != networkUser.master
                    || !report.attackerBody || !report.victimBody
                    || (!report.victimBody.isBoss && !report.victimBody.isChampion)) return;
                // The body index is looked up on each death rather than cached, and the seal test
                // asks CursedSealContent.IsTransformed about the attacker at the moment of the
                // kill.
                if (report.attackerBody.bodyIndex
                        == BodyCatalog.FindBodyIndex("SasukeShippudenBody")
                    && CursedSeal.CursedSealContent.IsTransformed(report.attackerBody))
                {
                    Grant();
                }
            }
        }
    }
}
