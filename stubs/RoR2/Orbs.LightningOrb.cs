// Stand-in for the game (RoR2)'s RoR2.Orbs.LightningOrb: the members the mod calls, not the real library.
using System.Collections.Generic;
using UnityEngine;
using RoR2;
using RoR2.Orbs;

namespace RoR2.Orbs
{
    /// <summary>
    /// A lightning strike: 0.1 s after it is added it hits its target's body with damageValue
    /// (isCrit, procCoefficient, damageType, damageColorIndex), then, while bouncesRemaining is
    /// above 0, jumps from there to the nearest enemy within range not yet in bouncedObjects.
    /// </summary>
    public partial class LightningOrb : Orb
    {
        public LightningOrb() { }
        public GameObject attacker;
        public List<HealthComponent> bouncedObjects;
        public int bouncesRemaining;
        public DamageColorIndex damageColorIndex;
        public DamageTypeCombo damageType;
        public float damageValue;
        public bool isCrit;
        public LightningType lightningType;
        public float procCoefficient = 1f;
        public float range = 20f;
        public TeamIndex teamIndex;

        internal override void Begin()
        {
            duration = 0.1f;
        }

        internal override void OnArrival()
        {
            if (!target) return;
            HealthComponent victim = target.healthComponent;
            if (victim)
            {
                victim.TakeHit(new DamageInfo
                {
                    attacker = attacker,
                    damage = damageValue,
                    crit = isCrit,
                    force = Vector3.zero,
                    position = target.transform.position,
                    procCoefficient = procCoefficient,
                    damageColorIndex = damageColorIndex,
                    damageType = damageType,
                    inflictedHurtbox = target
                });
            }
            if (bouncesRemaining <= 0) return;
            if (bouncedObjects != null && victim) bouncedObjects.Add(victim);
            HurtBox next = PickNextTarget(target.transform.position);
            if (!next) return;
            OrbManager.instance.AddOrb(new LightningOrb
            {
                origin = target.transform.position,
                target = next,
                attacker = attacker,
                bouncedObjects = bouncedObjects,
                bouncesRemaining = bouncesRemaining - 1,
                damageColorIndex = damageColorIndex,
                damageType = damageType,
                damageValue = damageValue,
                isCrit = isCrit,
                lightningType = lightningType,
                procCoefficient = procCoefficient,
                range = range,
                teamIndex = teamIndex
            });
        }

        // The nearest bullseye of a team other than teamIndex (never neutral) within range, skipping bouncedObjects; it is added to them.
        public HurtBox PickNextTarget(Vector3 position)
        {
            var search = new BullseyeSearch
            {
                searchOrigin = position,
                searchDirection = Vector3.zero,
                teamMaskFilter = TeamMask.allButNeutral,
                filterByLoS = false,
                sortMode = BullseyeSearch.SortMode.Distance,
                maxDistanceFilter = range
            };
            search.teamMaskFilter.RemoveTeam(teamIndex);
            search.RefreshCandidates();
            foreach (HurtBox box in search.GetResults())
            {
                if (bouncedObjects != null && bouncedObjects.Contains(box.healthComponent)) continue;
                bouncedObjects?.Add(box.healthComponent);
                return box;
            }
            return null;
        }

        public enum LightningType
        {
            Ukulele,
        }
    }
}
