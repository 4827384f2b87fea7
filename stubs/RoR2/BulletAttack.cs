// Stand-in for the game (RoR2)'s RoR2.BulletAttack: the members the mod calls, not the real library.
using System;
using System.Collections.Generic;
using UnityEngine;
using RoR2;
using Random = UnityEngine.Random;

namespace RoR2
{
    /// <summary>
    /// Shots along aimVector (turned by a random spread between minSpread and maxSpread degrees)
    /// from origin up to maxDistance. A shot is a capsule of the given radius: it strikes the
    /// hurtboxes of the owner's enemies it touches, nearest first and each body once. With a
    /// stopperMask of 0 it passes through everything; otherwise the first body or the ground
    /// stops it. Hits spawn hitEffectPrefab; a tracerEffectPrefab is spawned from origin to the end.
    /// </summary>
    public partial class BulletAttack
    {
        public BulletAttack() { }
        public Vector3 aimVector;
        public uint bulletCount = 1;
        public float damage;
        public DamageTypeCombo damageType;
        public FalloffModel falloffModel = FalloffModel.None;
        public float force;
        public GameObject hitEffectPrefab;
        public bool isCrit;
        public float maxDistance = 200f;
        public float maxSpread;
        public float minSpread;
        public string muzzleName;
        public Vector3 origin;
        public GameObject owner;
        public float procCoefficient = 1f;
        public float radius;
        public bool smartCollision;
        public LayerMask stopperMask = -1;
        public GameObject tracerEffectPrefab;
        public GameObject weapon;

        public void Fire()
        {
            uint count = Math.Max(bulletCount, 1u);
            for (uint i = 0; i < count; i++)
            {
                FireSingle(Spread(aimVector.normalized));
            }
        }

        private Vector3 Spread(Vector3 direction)
        {
            if (maxSpread <= 0f || direction == Vector3.zero) return direction;
            Vector3 side = Vector3.Cross(direction, Mathf.Abs(direction.y) < 0.99f ? Vector3.up : Vector3.right).normalized;
            Quaternion tilt = Quaternion.AngleAxis(Random.Range(minSpread, maxSpread), side);
            return Quaternion.AngleAxis(Random.Range(0f, 360f), direction) * (tilt * direction);
        }

        private void FireSingle(Vector3 direction)
        {
            bool stops = stopperMask != 0;
            float reach = maxDistance;
            if (stops && direction.y < 0f && origin.y > 0f) reach = Mathf.Min(reach, origin.y / -direction.y);
            TeamIndex team = TeamComponent.GetObjectTeam(owner);
            var hits = new List<KeyValuePair<float, HurtBox>>();
            Func<Vector3, Vector3> path = point => origin + direction * Mathf.Clamp(Vector3.Dot(point - origin, direction), 0f, reach);
            foreach (HurtBox box in HurtBox.Live())
            {
                HealthComponent victim = box.healthComponent;
                if ((owner && victim.gameObject == owner) || !FriendlyFireManager.ShouldDirectHitProceed(victim, team)) continue;
                if (box.Gap(path, out Vector3 onPath) > radius) continue;
                hits.Add(new KeyValuePair<float, HurtBox>(Vector3.Dot(onPath - origin, direction), box));
            }
            hits.Sort((a, b) => a.Key.CompareTo(b.Key));

            var struck = new List<HealthComponent>();
            Vector3 end = origin + direction * reach;
            foreach (KeyValuePair<float, HurtBox> hit in hits)
            {
                HealthComponent victim = hit.Value.healthComponent;
                if (struck.Contains(victim)) continue;
                struck.Add(victim);
                Vector3 point = origin + direction * hit.Key;
                victim.TakeHit(new DamageInfo
                {
                    attacker = owner,
                    inflictor = weapon,
                    crit = isCrit,
                    damage = damage,
                    damageType = damageType,
                    force = direction * force,
                    position = point,
                    procCoefficient = procCoefficient,
                    inflictedHurtbox = hit.Value
                });
                if (hitEffectPrefab) EffectManager.SimpleImpactEffect(hitEffectPrefab, point, -direction, true);
                if (!stops) continue;
                end = point;
                break;
            }
            if (tracerEffectPrefab) EffectManager.SpawnEffect(tracerEffectPrefab, new EffectData { origin = end, start = origin }, true);
        }

        public enum FalloffModel
        {
            None = -1,
        }
    }
}
