// Stand-in for the game (RoR2)'s RoR2.OverlapAttack: the members the mod calls, not the real library.
using System.Collections.Generic;
using UnityEngine;
using RoR2;
using RoR2.Audio;

namespace RoR2
{
    /// <summary>
    /// Damage inside a HitBoxGroup's boxes. Each Fire strikes the enemies of teamIndex whose
    /// hurtboxes reach into an active box of the group, each body once over the attack's life
    /// (the attacker never), with forceVector plus pushAwayForce away from the attacker; it spawns
    /// hitEffectPrefab and plays impactSound at each hit, adds the struck hurtboxes to hitResults
    /// and returns whether anything was struck.
    /// </summary>
    public partial class OverlapAttack
    {
        public OverlapAttack() { }
        public GameObject attacker;
        public float damage;
        public DamageTypeCombo damageType;
        public Vector3 forceVector;
        public HitBoxGroup hitBoxGroup;
        public GameObject hitEffectPrefab;
        public NetworkSoundEventIndex impactSound = NetworkSoundEventIndex.Invalid;
        public GameObject inflictor;
        public bool isCrit;
        public float procCoefficient = 1f;
        public float pushAwayForce;
        public TeamIndex teamIndex;

        private readonly List<HealthComponent> ignoredHealthComponentList = new List<HealthComponent>();

        public bool Fire(List<HurtBox> hitResults = default)
        {
            if (!hitBoxGroup || hitBoxGroup.hitBoxes == null) return false;
            var struck = new List<HurtBox>();
            foreach (HurtBox box in HurtBox.Live())
            {
                HealthComponent victim = box.healthComponent;
                if (ignoredHealthComponentList.Contains(victim) || (attacker && victim.gameObject == attacker)) continue;
                if (!FriendlyFireManager.ShouldDirectHitProceed(victim, teamIndex) || !Inside(box)) continue;
                ignoredHealthComponentList.Add(victim);
                struck.Add(box);
            }
            Vector3 from = attacker ? attacker.transform.position : hitBoxGroup.transform.position;
            foreach (HurtBox box in struck)
            {
                Vector3 point = box.transform.position;
                Vector3 away = (point - from).normalized;
                box.healthComponent.TakeHit(new DamageInfo
                {
                    attacker = attacker,
                    inflictor = inflictor,
                    crit = isCrit,
                    damage = damage,
                    damageType = damageType,
                    force = forceVector + pushAwayForce * away,
                    position = point,
                    procCoefficient = procCoefficient,
                    inflictedHurtbox = box
                });
                if (hitEffectPrefab) EffectManager.SimpleImpactEffect(hitEffectPrefab, point, -away, true);
                if (impactSound != NetworkSoundEventIndex.Invalid) EffectManager.SimpleSoundEffect(impactSound, point, true);
            }
            hitResults?.AddRange(struck);
            return struck.Count > 0;
        }

        // Lets every body be struck again.
        internal void ResetIgnoredHealthComponents()
        {
            ignoredHealthComponentList.Clear();
        }

        private bool Inside(HurtBox box)
        {
            foreach (HitBox hitBox in hitBoxGroup.hitBoxes)
            {
                if (!hitBox || !hitBox.enabled || !hitBox.gameObject.activeInHierarchy) continue;
                if (box.Gap(hitBox.ClosestPoint, out _) <= 0.001f) return true;
            }
            return false;
        }
    }
}
