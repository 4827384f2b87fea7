using RoR2;
using RoR2.Skills;
using UnityEngine;

namespace SasukeShippudenMod.Forms {

	/// <summary>One more loadout row on the body, after its four slots: a single tile showing the form (its icon, name
	/// and description), so it can be read in character select. Nothing activates it.</summary>
	public static class OtherRow {

		public static void Add(GameObject bodyPrefab, FormDefinition definition) {
			SkillDef tile = Modules.Skills.CreateSkillDef(new Modules.SkillDefInfo {
				skillName = bodyPrefab.name + "Form",
				skillNameToken = definition.nameToken,
				skillDescriptionToken = definition.descriptionToken,
				skillIcon = definition.icon
			});
			// A slot of no kind: the loadout lists it as a row of its own, and no input fires it.
			GenericSkill row = Modules.Skills.CreateGenericSkillWithSkillFamily(bodyPrefab, SkillSlot.None, false);
			row.skillFamily.variants = new[] {
				new SkillFamily.Variant { skillDef = tile, viewableNode = new ViewablesCatalog.Node(tile.skillNameToken, false, null) }
			};
		}
	}
}
