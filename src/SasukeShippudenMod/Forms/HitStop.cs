using RoR2;
using System;
using UnityEngine;

namespace SasukeShippudenMod.Forms {

	/// <summary>A brief freeze-frame on the hits of matching bodies: the attacker's and the victim's animators stop
	/// for a moment. Lives on the model it freezes.</summary>
	public class HitStop : MonoBehaviour {

		// The freeze, in seconds; a hit during a freeze extends it.
		const float duration = 0.06f;

		static Func<CharacterBody, bool> applies;

		Animator animator;
		float speed;
		float until;
		bool frozen;

		public static void Init(Func<CharacterBody, bool> applies) {
			HitStop.applies = applies;
			GlobalEventManager.onServerDamageDealt += OnServerDamageDealt;
		}

		static void OnServerDamageDealt(DamageReport report) {
			// Damage over time carries no proc coefficient and has no impact to stop on.
			if (!applies(report.attackerBody) || report.damageInfo.procCoefficient <= 0f) return;
			Freeze(report.attackerBody);
			Freeze(report.victimBody);
		}

		static void Freeze(CharacterBody body) {
			Transform model = body && body.modelLocator ? body.modelLocator.modelTransform : null;
			Animator animator = model ? model.GetComponent<Animator>() : null;
			if (!animator) return;
			HitStop stop = model.GetComponent<HitStop>();
			if (!stop) {
				stop = model.gameObject.AddComponent<HitStop>();
				stop.animator = animator;
			}
			if (!stop.frozen) {
				stop.frozen = true;
				stop.speed = animator.speed;
				animator.speed = 0f;
			}
			stop.until = Time.time + duration;
		}

		void Update() {
			if (frozen && Time.time >= until) {
				frozen = false;
				animator.speed = speed;
			}
		}
	}
}
