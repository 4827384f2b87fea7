using RoR2;
using KinematicCharacterController;
using System;
using UnityEngine;
using UnityEngine.Networking;

namespace SasukeShippudenMod.Forms {

	/// <summary>Mastery levels for the form's user: earned from damage dealt, granting damage and a faster gauge.</summary>
	public class FormMastery : MonoBehaviour {

		public const int maxLevel = 40;
		// Share of the damage dealt (capped at the victim's full health) that becomes experience.
		public const float damageShare = 0.05f;

		public const float levelBase = 125f;
		public const float levelStep = 75f;
		public const float damagePerLevel = 0.04f;
		public const float fillPerLevel = 0.0125f;
		public const float maxFillBonus = 0.5f;

		// Hidden buff whose count mirrors the level, so clients can read it.
		public static BuffDef levelBuff;

		/// <summary>Experience banked toward the next level.</summary>
		public float experience;
		/// <summary>Reached levels, 0 to <see cref="maxLevel"/>.</summary>
		public int level;

		CharacterMaster master;

		public static void Init() {
			// The buff name is the namespace without dots, plus "Mastery". The buff stacks, which
			// lets its count carry the level.
			levelBuff = Modules.Content.CreateAndAddBuff(typeof(FormMastery).Namespace.Replace(".", "") + "Mastery", null, Color.white, true, false);
			levelBuff.isHidden = true;
		}

		public static void AddHooks() {
			GlobalEventManager.onServerDamageDealt += OnServerDamageDealt;
			R2API.RecalculateStatsAPI.GetStatCoefficients += OnGetStatCoefficients;
		}

		/// <summary>
		/// Read from the buff rather than the component, so it also works on clients. It is 0 for a
		/// null body or before Init.
		/// </summary>
		public static int Level(CharacterBody body) { return body && levelBuff ? body.GetBuffCount(levelBuff) : 0; }

		/// <summary>Multiplier for the gauge's fill rate, capped at <see cref="maxFillBonus"/> above the base.</summary>
		public static float FillScale(CharacterBody body) { return 1f + Mathf.Min(maxFillBonus, Level(body) * fillPerLevel); }

		/// <summary>
		/// Level 40 gives +160% damage.
		/// </summary>
		public static float DamageBonus(int level) { return level * damagePerLevel; }
		/// <summary>
		/// Level 0 needs 125 experience and level 10 needs 875. Reaching level 40 takes 63,500
		/// experience in total.
		/// </summary>
		public static float Needed(int level) { return levelBase + levelStep * level; }

		/// <summary>The mastery component on the body's master, added on first use. Server only: null on clients and for bodies without a master.</summary>
		public static FormMastery Of(CharacterBody body) {
			CharacterMaster m = body ? body.master : null;
			if (!m || !NetworkServer.active) return null;
			FormMastery existing = m.GetComponent<FormMastery>();
			if (!existing) {
				existing = m.gameObject.AddComponent<FormMastery>();
				existing.master = m;
			}
			return existing;
		}

		// The form user behind an attack: the attacker itself, or the owner of an attacking minion.
		static CharacterBody FormOwner(CharacterBody attacker) {
			if (!attacker) return null;
			// The attacker has priority. Only a non-form attacker is traced to its minion owner.
			if (FormController.DefinitionOf(attacker) != null) return attacker;
			CharacterMaster attackerMaster = attacker.master;
			CharacterMaster ownerMaster = (attackerMaster && attackerMaster.minionOwnership) ? attackerMaster.minionOwnership.ownerMaster : null;
			CharacterBody body = ownerMaster ? ownerMaster.GetBody() : null;
			return FormController.DefinitionOf(body) != null ? body : null;
		}

		static void OnServerDamageDealt(DamageReport report) {
			if (!NetworkServer.active || report == null || report.damageDealt <= 0f || !report.victim) return;
			CharacterBody warrior = FormOwner(report.attackerBody);
			// Hits on yourself earn nothing, whether from the user or from one of its minions.
			if (!warrior || warrior == report.victimBody || report.attackerBody == report.victimBody) return;
			FormMastery mastery = Of(warrior);
			// A single hit counts for no more than the victim's full health.
			if (mastery) mastery.Gain(Mathf.Min(report.damageDealt, report.victim.fullCombinedHealth) * damageShare);
		}

		void Gain(float amount) {
			// Experience stops accumulating at the maximum level.
			if (level >= maxLevel) return;
			experience += amount;
			// Leftover experience carries into the following levels.
			while (level < maxLevel && experience >= Needed(level)) {
				experience -= Needed(level);
				level++;
			}
		}

		// Server only: keeps the level buff's count in step with the level.
		void FixedUpdate() {
			if (!NetworkServer.active) return;
			if (!master) master = GetComponent<CharacterMaster>();
			CharacterBody body = master ? master.GetBody() : null;
			if (FormController.DefinitionOf(body) == null) return;
			// Written only on change, because setting a buff count triggers a stat recalculation
			// and a network sync.
			if (body.GetBuffCount(levelBuff) != level) body.SetBuffCount(levelBuff.buffIndex, level);
		}

		static void OnGetStatCoefficients(CharacterBody sender, R2API.RecalculateStatsAPI.StatHookEventArgs args) {
			if (FormController.DefinitionOf(sender) == null) return;
			// Additive to the damage multiplier, and it applies whether or not the form is active.
			args.damageMultAdd += DamageBonus(Level(sender));
		}

		/// <summary>The HUD's level tag, behind the hotkey label: empty at level 0.</summary>
		public static string HudSuffix(CharacterBody body) {
			int level = Level(body);
			return level > 0 ? "  Lv" + level : "";
		}

		/// <summary>The icon tooltip's description, with the mastery bonuses appended on their own line.</summary>
		public static string Tooltip(CharacterBody body, FormDefinition definition) {
			int level = Level(body);
			// Spanish is matched by prefix so every "es" variant counts. Every other language gets
			// English.
			bool es = Language.currentLanguageName != null && Language.currentLanguageName.StartsWith("es");
			string description = Language.GetString(definition.descriptionToken);
			int damage = Mathf.RoundToInt(100f * DamageBonus(level));
			int fill = Mathf.RoundToInt(100f * (FillScale(body) - 1f));
			string line = es
				? "<style=cIsUtility>Maestría " + level + "/" + maxLevel + "</style>: <style=cIsDamage>+" + damage + "% de daño</style> en todo tu kit, transformado o no, y la barra se llena un " + fill + "% más rápido. Sube con el daño que haces en la partida."
				: "<style=cIsUtility>Mastery " + level + "/" + maxLevel + "</style>: <style=cIsDamage>+" + damage + "% damage</style> in your whole kit, transformed or not, and the gauge fills " + fill + "% faster. It grows with the damage you deal this run.";
			return description + "\n\n" + line;
		}
	}
}
