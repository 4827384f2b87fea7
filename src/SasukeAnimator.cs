/*
 * Holds animator layer and parameter names, resolves a state name against an animator, and looks
 * up authored clip lengths. Resolve lets callers ask for a state that may not exist in the
 * controller and receive a usable name instead. ClipLength reads a fixed table keyed by clip name.
 */
using RoR2;
using System.Collections.Generic;
using UnityEngine;

namespace SasukeShippudenMod.Survivors.SasukeShippuden {

	/// <summary>Animator layer and parameter names, a state lookup that falls back when a state is missing,
	/// and the authored clip lengths.</summary>
	public static class SasukeAnimator {

		public const string FullBody = "FullBody, Override";
		public const string Rate = "Roll.playbackRate";

		public const string Gesture = "Gesture, Override";
		public const string GestureRate = "ThrowBomb.playbackRate";

		public const string FaceLayer = "Face, Override";
		public const string CursedSeal = "CursedSeal";

		/// <summary>
		/// Returns the requested state when the animator has it on that layer, otherwise the
		/// fallback; for example, a missing state name on an existing layer yields
		/// fallbackStateName.
		/// </summary>
		public static string Resolve(Animator animator, string layerName, string stateName, string fallbackStateName) {
			// Without an animator nothing can be checked, so the requested name passes through
			// unchanged.
			if (!animator) return stateName;
			int layer = animator.GetLayerIndex(layerName);
			// GetLayerIndex gives -1 for an unknown layer, and then the fallback is used.
			if (layer < 0) return fallbackStateName;
			// HasState takes the hash of the state's name, so stateName must match the state's
			// name exactly.
			return animator.HasState(layer, Animator.StringToHash(stateName)) ? stateName : fallbackStateName;
		}

		// Authored clip lengths in seconds; an unknown clip counts as one second.
		public static float ClipLength(string clip) {
			float length;
			// A null clip name makes TryGetValue throw an ArgumentNullException.
			return clipLengths.TryGetValue(clip, out length) ? length : 1f;
		}

		/// <summary>
		/// Keys are matched by exact, case-sensitive string equality, so a clip name must be
		/// spelled here as callers pass it.
		/// </summary>
		static readonly Dictionary<string, float> clipLengths = new Dictionary<string, float> {
			{ "Kusanagi1", 0.53333336f },
			{ "Kusanagi2", 0.8f },
			{ "Kusanagi3", 1.0333333f },
			{ "Kusanagi4", 0.6f },
			{ "KusanagiSheathe", 0.5f },
			{ "KusanagiFireCut", 0.6666667f },
			{ "KusanagiFireBreath", 1.1333333f },
			{ "ChidoriBladeStart", 0.16666667f },
			{ "ChidoriBladeLunge", 0.56666666f },
			{ "ChidoriBladeThrust", 0.8f },
			{ "AirKusanagi1", 0.93333334f },
			{ "AirKusanagi2", 1.2f },
			{ "AirKusanagi3", 0.8666667f },
			{ "DiveStart", 0.43333334f },
			{ "DiveFall", 0.26666668f },
			{ "DiveLand", 0.73333335f },
			{ "ChidoriStart", 0.23333333f },
			{ "ChidoriDash", 0.4f },
			{ "ChidoriEnd", 0.8f },
			{ "KatonSeals", 0.2f },
			{ "KatonCharge", 0.6666667f },
			{ "KatonFireball", 1f },
			{ "KatonDragon", 1.3333334f },
			{ "KirinCast", 0.8333333f },
			{ "CurseSpread", 0.5f },
			{ "Land", 0.43333334f },
			{ "SealStrike1", 0.8f },
			{ "SealStrike2", 1f },
			{ "SealStrike3", 1.2f },
			{ "SealStrike4", 1f },
			{ "SealAirClaw", 1.2f },
			{ "SealAirFire", 0.93333334f },
			{ "SealChidoriStart", 0.6f },
			{ "SealChidoriRush", 0.23333333f },
			{ "SealChidoriEnd", 0.76666665f },
			{ "SealAirChidoriStart", 0.6f },
			{ "SealFlap", 0.36666667f },
			{ "SealFlyFast", 0.73333335f },
			{ "SealHoverMove", 1.3333334f },
			{ "SealPhoenix", 1f },
			{ "SealAirPhoenix", 0.8666667f },
			{ "SealBurst", 0.8f },
			{ "SealExit", 0.7f },
		};
	}
}
