using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace SasukeShippudenMod.Forms {

	/// <summary>The form's gauge, held on the server; the gauge buff's stack count mirrors it for clients.</summary>
	public class FormGauge : MonoBehaviour {

		/// <summary>0 to the definition's gaugeMax. Server only; clients read the gauge buff.</summary>
		public float value;

		CharacterBody body;
		FormDefinition definition;

		/// <summary>The body's gauge, or null when it has none.</summary>
		public static FormGauge Of(CharacterBody body) {
			return body ? body.GetComponent<FormGauge>() : null;
		}

		/// <summary>Server only: fills the gauge, faster with form mastery, up to gaugeMax.</summary>
		public static void Add(CharacterBody body, float amount) {
			FormGauge gauge = Of(body);
			FormDefinition definition = FormController.DefinitionOf(body);
			if (!NetworkServer.active || !gauge || definition == null) return;
			gauge.value = Mathf.Min(gauge.value + amount * FormMastery.FillScale(body), definition.gaugeMax);
			gauge.Sync();
		}

		void Awake() {
			body = GetComponent<CharacterBody>();
		}

		// Also catches direct writes to value.
		void FixedUpdate() {
			if (NetworkServer.active) Sync();
		}

		/// <summary>Server: writes the whole part of the gauge into the gauge buff's count, only when it changed.</summary>
		internal void Sync() {
			if (definition == null) definition = FormController.DefinitionOf(body);
			if (definition == null) return;
			int count = Mathf.FloorToInt(value);
			if (body.GetBuffCount(definition.gaugeBuff) != count) body.SetBuffCount(definition.gaugeBuff.buffIndex, count);
		}
	}
}
