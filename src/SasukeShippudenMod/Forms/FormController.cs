using EntityStates;
using RoR2;
using RoR2.Skills;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace SasukeShippudenMod.Forms {

	/// <summary>Runs a body's form: the key, the gauge's drain, the skill overrides and the look.
	/// The server owns the form buff; every peer follows it.</summary>
	public class FormController : MonoBehaviour {

		static readonly Dictionary<string, FormDefinition> definitions = new Dictionary<string, FormDefinition>();

		/// <summary>
		/// How long ShowNow forces the look on or off before the form buff has to agree.
		/// </summary>
		const float headStart = 1.5f;
		float showUntil = -1f;
		float hideUntil = -1f;

		CharacterBody body;
		FormDefinition definition;
		FormGauge gauge;
		EntityStateMachine bodyMachine;
		EntityStateMachine weaponMachine;
		Transform model;
		Animator animator;
		Vector3 modelScale;
		CameraTargetParams cameraTargetParams;
		CameraTargetParams.CameraParamsOverrideHandle cameraOverride;
		GameObject aura;
		bool shown;
		// Whether the form skills are on the body's slots right now.
		bool overridden;

		public static void Register(FormDefinition definition) {
			definitions[definition.bodyName] = definition;
		}

		/// <summary>The form of the body's kind, or null for a null body or a body without one.</summary>
		public static FormDefinition DefinitionOf(CharacterBody body) {
			string name = body ? BodyCatalog.GetBodyName(body.bodyIndex) : null;
			return name != null && definitions.TryGetValue(name, out FormDefinition definition) ? definition : null;
		}

		/// <summary>True while the form's look is shown on this peer, which ShowNow can bring ahead of the buff.</summary>
		public static bool Shown(CharacterBody body) {
			FormController controller = body ? body.GetComponent<FormController>() : null;
			return controller && controller.shown;
		}

		/// <summary>Every peer: shows or hides the look now, for up to 1.5 s before the form buff has to agree.</summary>
		public static void ShowNow(GameObject bodyObject, bool on) {
			FormController controller = bodyObject ? bodyObject.GetComponent<FormController>() : null;
			if (!controller) return;
			if (on) { controller.showUntil = Time.time + headStart; controller.hideUntil = -1f; }
			else { controller.hideUntil = Time.time + headStart; controller.showUntil = -1f; }
			controller.Refresh();
		}

		/// <summary>Server: puts the form buff on.</summary>
		public static void ServerEnter(CharacterBody body) {
			FormDefinition definition = DefinitionOf(body);
			if (definition == null) return;
			body.SetBuffCount(definition.formBuff.buffIndex, 1);
			definition.onServerEnter(body);
		}

		/// <summary>Server: takes the form buff off and empties the gauge; what was left goes to onServerLeftover.</summary>
		public static void ServerExit(CharacterBody body) {
			FormDefinition definition = DefinitionOf(body);
			FormGauge gauge = FormGauge.Of(body);
			// Once per form: a second exit would hand out the leftover (and exhaustion) again.
			if (definition == null || !gauge || !body.HasBuff(definition.formBuff)) return;
			body.SetBuffCount(definition.formBuff.buffIndex, 0);
			// Before the gauge is emptied, so the callback still sees whether it ran dry.
			definition.onServerExit(body);
			float left = gauge.value / definition.gaugeMax;
			definition.onServerLeftover(body, left);
			gauge.value = 0f;
			gauge.Sync();
		}

		void Awake() {
			body = GetComponent<CharacterBody>();
			gauge = GetComponent<FormGauge>();
			if (!gauge) gauge = gameObject.AddComponent<FormGauge>();
		}

		void Start() {
			definition = DefinitionOf(body);
			bodyMachine = EntityStateMachine.FindByCustomName(gameObject, "Body");
			weaponMachine = EntityStateMachine.FindByCustomName(gameObject, "Weapon");
			cameraTargetParams = GetComponent<CameraTargetParams>();
			model = body.modelLocator ? body.modelLocator.modelTransform : null;
			if (model) {
				animator = model.GetComponent<Animator>();
				modelScale = model.localScale;
			}
		}

		void Update() {
			if (definition == null) return;
			// Keys are read per frame, on the side that drives the body.
			if (body.hasEffectiveAuthority && definition.key != null && definition.key.Value.IsDown()) Press();
			Refresh();
			if (animator) animator.SetFloat(definition.animatorParameter, shown ? 1f : 0f);
		}

		// In: only with enough gauge (read from the mirrored buff, which clients have too). Out: any time in form.
		void Press() {
			if (!body.HasBuff(definition.formBuff)) {
				if (body.GetBuffCount(definition.gaugeBuff) >= definition.enterThreshold)
					bodyMachine.SetInterruptState(definition.enterState(), InterruptPriority.PrioritySkill);
			} else bodyMachine.SetInterruptState(definition.exitState(), InterruptPriority.PrioritySkill);
		}

		void FixedUpdate() {
			if (definition == null) return;
			bool form = body.HasBuff(definition.formBuff);
			if (form != overridden) Override(form);

			// Server: the form drains the gauge and ends once it is empty; a Body state that can't be
			// cut yet is asked again next tick. Death stops the drain.
			if (!NetworkServer.active || !form || !body.healthComponent.alive) return;
			gauge.value = Mathf.Max(0f, gauge.value - definition.drainPerSecond * definition.drainMultiplier(body) * Time.fixedDeltaTime);
			if (gauge.value <= 0f) bodyMachine.SetInterruptState(definition.exitState(), InterruptPriority.PrioritySkill);
		}

		// Every peer: the form skills over the body's own. When the form ends, its states still running end too.
		void Override(bool on) {
			overridden = on;
			SkillLocator skills = body.skillLocator;
			Override(skills.primary, definition.primary, on);
			Override(skills.secondary, definition.secondary, on);
			Override(skills.utility, definition.utility, on);
			Override(skills.special, definition.special, on);
			if (on || !body.hasEffectiveAuthority) return;
			if (bodyMachine.state is IFormState) bodyMachine.SetNextStateToMain();
			if (weaponMachine.state is IFormState) weaponMachine.SetNextStateToMain();
		}

		void Override(GenericSkill slot, SkillDef skill, bool on) {
			if (on) slot.SetSkillOverride(this, skill, GenericSkill.SkillOverridePriority.Contextual);
			else slot.UnsetSkillOverride(this, skill, GenericSkill.SkillOverridePriority.Contextual);
		}

		void Refresh() {
			if (definition == null) return;
			bool form = body.HasBuff(definition.formBuff);
			// Once the buff agrees, the opposite forced window is dropped.
			if (form) showUntil = -1f;
			else hideUntil = -1f;
			// A pending hide wins over both the buff and a forced show.
			bool on = (form || Time.time < showUntil) && !(Time.time < hideUntil);
			if (on != shown) Show(on);
		}

		void Show(bool on) {
			shown = on;
			if (model) {
				ChildLocator children = model.GetComponent<ChildLocator>();
				if (children) {
					string[] worn = definition.formSkinRenderers(body);
					foreach (string name in definition.formRenderers)
						SetActive(children, name, on && Array.IndexOf(worn, name) >= 0);
					worn = definition.skinRenderers(body);
					foreach (string name in definition.normalRenderers)
						SetActive(children, name, !on && Array.IndexOf(worn, name) >= 0);
				}
				if (animator) animator.SetFloat(definition.animatorParameter, on ? 1f : 0f);
				model.localScale = on ? modelScale * definition.modelScale : modelScale;
				if (on && !aura && definition.auraPrefab) {
					Transform at = children ? children.FindChild(definition.auraChild) : null;
					aura = Instantiate(definition.auraPrefab, at ? at : transform);
					aura.transform.localPosition = Vector3.zero;
					aura.transform.localRotation = Quaternion.identity;
				} else if (!on && aura) {
					foreach (ParticleSystem particles in aura.GetComponentsInChildren<ParticleSystem>())
						particles.Stop(true, ParticleSystemStopBehavior.StopEmitting);
					// Emission stops first and the aura goes 1 s later, so its live particles can fade.
					Destroy(aura, 1f);
					aura = null;
				}
			}
			if (cameraTargetParams) {
				// Only the two fields set here are blended over the body's own camera.
				if (on) cameraOverride = cameraTargetParams.AddParamsOverride(new CameraTargetParams.CameraParamsOverrideRequest {
					cameraParamsData = new CharacterCameraParamsData {
						idealLocalCameraPos = definition.cameraPosition,
						pivotVerticalOffset = definition.cameraPivotOffset
					},
					priority = 0f
				}, 0.5f);
				else cameraOverride = cameraTargetParams.RemoveParamsOverride(cameraOverride, 0.5f);
			}
			definition.onVisuals(body, model, on);
		}

		static void SetActive(ChildLocator children, string name, bool active) {
			Transform child = children.FindChild(name);
			if (child) child.gameObject.SetActive(active);
		}

		void OnDestroy() {
			if (aura) Destroy(aura);
		}
	}
}
