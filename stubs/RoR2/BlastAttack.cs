// Stand-in for the game (RoR2)'s RoR2.BlastAttack: the members the mod calls, not the real library.
using System.Collections.Generic;
using UnityEngine;
using RoR2;

namespace RoR2
{
    /// <summary>
    /// A sphere of damage. Fire strikes each living body once, through its hurtbox nearest to
    /// position within radius: enemies of teamIndex, never the attacker itself. Each hit takes baseDamage pushed out from the centre by
    /// baseForce plus bonusForce, with the attack's crit, proc coefficient and damageType (modded
    /// marks included).
    /// </summary>
    public partial class BlastAttack
    {
        public BlastAttack() { }
        public GameObject attacker;
        public AttackerFiltering attackerFiltering;
        public float baseDamage;
        public float baseForce;
        public Vector3 bonusForce;
        public bool crit;
        public DamageColorIndex damageColorIndex;
        public DamageTypeCombo damageType;
        public FalloffModel falloffModel = FalloffModel.None;
        public GameObject inflictor;
        public Vector3 position;
        public float procCoefficient = 1f;
        public float radius;
        public TeamIndex teamIndex;

        public Result Fire()
        {
            var points = new List<HitPoint>();
            var struck = new List<HealthComponent>();
            List<HurtBox> boxes = HurtBox.Live();
            boxes.Sort((a, b) => Distance(a).CompareTo(Distance(b)));
            foreach (HurtBox box in boxes)
            {
                Vector3 point = box.ClosestPoint(position);
                float distanceSqr = (point - position).sqrMagnitude;
                if (distanceSqr > radius * radius) continue;
                HealthComponent victim = box.healthComponent;
                if (struck.Contains(victim)) continue;
                bool self = attacker && victim.gameObject == attacker;
                if (self || !FriendlyFireManager.ShouldDirectHitProceed(victim, teamIndex)) continue;
                struck.Add(victim);
                points.Add(new HitPoint { hurtBox = box, hitPosition = point });
            }
            foreach (HitPoint point in points)
            {
                point.hurtBox.healthComponent.TakeHit(new DamageInfo
                {
                    attacker = attacker,
                    inflictor = inflictor,
                    crit = crit,
                    damage = baseDamage,
                    damageColorIndex = damageColorIndex,
                    damageType = damageType,
                    force = (point.hitPosition - position).normalized * baseForce + bonusForce,
                    position = point.hitPosition,
                    procCoefficient = procCoefficient,
                    inflictedHurtbox = point.hurtBox
                });
            }
            return new Result { hitCount = points.Count, hitPoints = points.ToArray() };
        }

        private float Distance(HurtBox box) => (box.ClosestPoint(position) - position).sqrMagnitude;

        public enum FalloffModel
        {
            None = -1,
        }

        public partial struct HitPoint
        {
            internal HurtBox hurtBox;
            public Vector3 hitPosition;
        }

        public partial struct Result
        {
            public int hitCount;
            public HitPoint[] hitPoints;
        }
    }
}
