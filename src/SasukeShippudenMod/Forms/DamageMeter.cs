using RoR2;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SasukeShippudenMod.Forms {

	/// <summary>A per-stage damage log for the tracked bodies: what they dealt, by source, written to the log when the
	/// next stage begins.</summary>
	public static class DamageMeter {

		/// <summary>Names a hit's source; null leaves it to the hit's damage source (Primary, Special…).</summary>
		public static Func<DamageInfo, string> tag;
		/// <summary>Appended to each stage's line.</summary>
		public static Func<string> stageNote;

		static string label;
		static Func<CharacterBody, bool> tracked;
		static readonly Dictionary<string, float> dealt = new Dictionary<string, float>();

		public static void Init(string label, Func<CharacterBody, bool> tracked) {
			DamageMeter.label = label;
			DamageMeter.tracked = tracked;
			GlobalEventManager.onServerDamageDealt += OnServerDamageDealt;
			Stage.onServerStageBegin += stage => Report();
		}

		static void OnServerDamageDealt(DamageReport report) {
			if (!tracked(report.attackerBody)) return;
			string source = tag?.Invoke(report.damageInfo) ?? report.damageInfo.damageType.damageSource.ToString();
			dealt.TryGetValue(source, out float sum);
			dealt[source] = sum + report.damageDealt;
		}

		// The stage just left: the total, then each source with its share, biggest first. A stage without damage
		// writes nothing.
		static void Report() {
			if (dealt.Count == 0) return;
			float total = dealt.Values.Sum();
			string line = label + ": " + total.ToString("0") + " damage last stage;";
			foreach (KeyValuePair<string, float> entry in dealt.OrderByDescending(pair => pair.Value))
				line += " " + entry.Key + " " + entry.Value.ToString("0") + " (" + (100f * entry.Value / total).ToString("0") + "%);";
			Log.Info(line + stageNote?.Invoke());
			dealt.Clear();
		}
	}
}
