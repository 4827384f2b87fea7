/*
 * Builds an AI master for the given body and fills it with skill drivers that choose a skill from
 * the distance to the current enemy. Init creates a blank master, tunes its aiming, then adds the
 * drivers through AddDriver in a fixed order: Special, Great Fireball, Fireball, Chidori,
 * Kusanagi. AddChase adds a skill-less driver last, covering any distance. AddDriver returns each
 * driver so Init can change the press type or update timer afterwards.
 */
using RoR2;
using RoR2.CharacterAI;
using UnityEngine;

namespace SasukeShippudenMod.Survivors.SasukeShippuden {
	public static class SasukeAI {
		public static void Init(GameObject bodyPrefab, string masterName) {
			GameObject master = Modules.Prefabs.CreateBlankMasterPrefab(bodyPrefab, masterName);
			BaseAI ai = master.GetComponent<BaseAI>();
			ai.aimVectorDampTime = 0.1f;
			ai.aimVectorMaxSpeed = 360f;

			// Kirin covers 0 to 45 units, the widest range of any skill driver.
			AISkillDriver kirin = AddDriver(master, "Use Special Kirin", SkillSlot.Special, 0f, 45f, true);
			kirin.buttonPressType = AISkillDriver.ButtonPressType.TapContinuous;

			// Great Fireball covers 14 to 32, overlapping Chidori's 8 to 25, and keeps its
			// selection for 0.9 seconds before the AI picks again.
			AISkillDriver katonFocused = AddDriver(master, "Use Secondary Great Fireball", SkillSlot.Secondary, 14f, 32f, true);
			katonFocused.driverUpdateTimerOverride = 0.9f;

			// Fireball takes 4 to 14, meeting the Great Fireball at 14.
			AISkillDriver katon = AddDriver(master, "Use Secondary Fireball", SkillSlot.Secondary, 4f, 14f, true);
			katon.buttonPressType = AISkillDriver.ButtonPressType.TapContinuous;

			AISkillDriver chidori = AddDriver(master, "Use Utility Chidori", SkillSlot.Utility, 8f, 25f, true);
			chidori.buttonPressType = AISkillDriver.ButtonPressType.TapContinuous;

			// Kusanagi needs neither a ready skill nor line of sight, and as the primary it skips
			// aim confirmation.
			AISkillDriver slash = AddDriver(master, "Use Primary Kusanagi", SkillSlot.Primary, 0f, 5f, false, false);

			AddChase(master);
		}

		/// <summary>
		/// Sets the settings shared by every skill driver: chase and aim at the current enemy,
		/// never capped in selections, held by default.
		/// </summary>
		static AISkillDriver AddDriver(GameObject master, string name, SkillSlot slot, float minDistance, float maxDistance, bool requireLineOfSight, bool requireSkillReady = true) {
			AISkillDriver driver = master.AddComponent<AISkillDriver>();
			driver.customName = name;
			driver.skillSlot = slot;
			driver.requireSkillReady = requireSkillReady;
			driver.minDistance = minDistance;
			driver.maxDistance = maxDistance;
			driver.selectionRequiresTargetLoS = requireLineOfSight;
			driver.selectionRequiresOnGround = false;
			driver.selectionRequiresAimTarget = false;
			driver.maxTimesSelected = -1;
			driver.moveTargetType = AISkillDriver.TargetType.CurrentEnemy;
			driver.activationRequiresTargetLoS = requireLineOfSight;
			driver.activationRequiresAimTargetLoS = false;
			// Only non-primary skills wait for the aim to line up before firing.
			driver.activationRequiresAimConfirmation = slot != SkillSlot.Primary;
			driver.movementType = AISkillDriver.MovementType.ChaseMoveTarget;
			driver.moveInputScale = 1f;
			driver.aimType = AISkillDriver.AimType.AtMoveTarget;
			driver.buttonPressType = AISkillDriver.ButtonPressType.Hold;
			return driver;
		}

		static void AddChase(GameObject master) {
			AISkillDriver driver = master.AddComponent<AISkillDriver>();
			driver.customName = "Chase";
			driver.skillSlot = SkillSlot.None;
			driver.requireSkillReady = false;
			driver.minDistance = 0f;
			driver.maxDistance = float.PositiveInfinity;
			driver.moveTargetType = AISkillDriver.TargetType.CurrentEnemy;
			driver.activationRequiresTargetLoS = false;
			driver.activationRequiresAimTargetLoS = false;
			driver.activationRequiresAimConfirmation = false;
			driver.movementType = AISkillDriver.MovementType.ChaseMoveTarget;
			driver.moveInputScale = 1f;
			driver.aimType = AISkillDriver.AimType.AtMoveTarget;
			driver.buttonPressType = AISkillDriver.ButtonPressType.Hold;
		}
	}
}
