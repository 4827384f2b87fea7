using BepInEx.Configuration;
using EntityStates;
using RoR2;
using RoR2.Skills;
using System;
using UnityEngine;

namespace SasukeShippudenMod.Forms {

	/// <summary>Everything one body's form needs: its buffs and gauge, its key, its four skills, its look and its callbacks.
	/// Registered with <see cref="FormController.Register"/> under <see cref="bodyName"/>.</summary>
	public class FormDefinition {

		/// <summary>The body catalog name of the body that owns this form.</summary>
		public string bodyName;

		/// <summary>On while the form is active (server-owned).</summary>
		public BuffDef formBuff;
		/// <summary>Its stack count mirrors the gauge, so clients can read it.</summary>
		public BuffDef gaugeBuff;

		public float gaugeMax;
		/// <summary>The gauge needed to enter the form.</summary>
		public float enterThreshold;
		/// <summary>Gauge lost per second while in form, times <see cref="drainMultiplier"/>.</summary>
		public float drainPerSecond;
		public Func<CharacterBody, float> drainMultiplier;

		/// <summary>Enters the form, or leaves it while in form.</summary>
		public ConfigEntry<KeyboardShortcut> key;

		// The skills that override the body's own while in form.
		public SkillDef primary;
		public SkillDef secondary;
		public SkillDef utility;
		public SkillDef special;

		// Model child names: the form's pieces and the normal pieces; the two functions pick the ones the body's skin wears.
		public string[] formRenderers;
		public string[] normalRenderers;
		public Func<CharacterBody, string[]> formSkinRenderers;
		public Func<CharacterBody, string[]> skinRenderers;
		/// <summary>Animator float set to 1 while the form is shown, 0 otherwise.</summary>
		public string animatorParameter;
		public float modelScale;
		public Vector3 cameraPosition;
		public float cameraPivotOffset;

		/// <summary>Held at the model child <see cref="auraChild"/> while the form is shown.</summary>
		public GameObject auraPrefab;
		public string auraChild;

		// The form's HUD slot and loadout tile.
		public string nameToken;
		public string descriptionToken;
		public Sprite icon;
		public Color color;

		// The Body machine's way in and out of the form.
		public Func<EntityState> enterState;
		public Func<EntityState> exitState;

		public Action<CharacterBody> onServerEnter;
		/// <summary>Runs before the gauge is emptied, so it can still read what was left.</summary>
		public Action<CharacterBody> onServerExit;
		/// <summary>Gets the gauge left at exit, as a share of <see cref="gaugeMax"/> (0 to 1).</summary>
		public Action<CharacterBody, float> onServerLeftover;
		/// <summary>Runs on every peer when the look turns on or off, with the body's model.</summary>
		public Action<CharacterBody, Transform, bool> onVisuals;
	}
}
