// Stand-in for the game (RoR2)'s RoR2.Loadout: a player's picks of skill variants and skin per body, not the real library.
using System.Collections.Generic;

namespace RoR2
{
    /// <summary>
    /// What the lobby's loadout panel picks: for each body, a variant index per skill slot (the
    /// slot's index among the body's GenericSkills) and a skin index; 0 when nothing is picked.
    /// A run's player master gets a copy (Clone) when the run starts.
    /// </summary>
    public class Loadout
    {
        public readonly BodyLoadoutManager bodyLoadoutManager = new BodyLoadoutManager();

        internal Loadout Clone()
        {
            Loadout copy = new Loadout();
            foreach (KeyValuePair<(BodyIndex, int), uint> pick in bodyLoadoutManager.skillVariants) copy.bodyLoadoutManager.skillVariants.Add(pick.Key, pick.Value);
            foreach (KeyValuePair<BodyIndex, uint> pick in bodyLoadoutManager.skins) copy.bodyLoadoutManager.skins.Add(pick.Key, pick.Value);
            return copy;
        }

        public class BodyLoadoutManager
        {
            internal readonly Dictionary<(BodyIndex, int), uint> skillVariants = new Dictionary<(BodyIndex, int), uint>();
            internal readonly Dictionary<BodyIndex, uint> skins = new Dictionary<BodyIndex, uint>();

            internal uint GetSkillVariant(BodyIndex bodyIndex, int skillSlot) => skillVariants.TryGetValue((bodyIndex, skillSlot), out uint variant) ? variant : 0u;

            public void SetSkillVariant(BodyIndex bodyIndex, int skillSlot, uint skillVariant) => skillVariants[(bodyIndex, skillSlot)] = skillVariant;

            internal uint GetSkinIndex(BodyIndex bodyIndex) => skins.TryGetValue(bodyIndex, out uint skin) ? skin : 0u;

            public void SetSkinIndex(BodyIndex bodyIndex, uint skinIndex) => skins[bodyIndex] = skinIndex;
        }
    }
}
