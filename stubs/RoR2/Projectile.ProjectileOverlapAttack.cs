// Stand-in for the game (RoR2)'s RoR2.Projectile.ProjectileOverlapAttack: the members the mod calls, not the real library.
using UnityEngine;
using UnityEngine.Networking;
using RoR2;
using RoR2.Projectile;

namespace RoR2.Projectile
{
    /// <summary>
    /// Strikes with an OverlapAttack on the projectile's HitBoxGroup fireFrequency times a second:
    /// ProjectileDamage's damage × damageCoefficient, the owner as attacker, the TeamFilter's team.
    /// A body is struck once until the hit list is cleared every resetInterval seconds (never when
    /// negative).
    /// </summary>
    public partial class ProjectileOverlapAttack : global::UnityEngine.MonoBehaviour
    {
        public float damageCoefficient = 1f;
        public float fireFrequency = 60f;
        public Vector3 forceVector;
        public GameObject impactEffect;
        public int maximumOverlapTargets = 100;
        public float overlapProcCoefficient = 1f;
        public float pushAwayForce;
        public float resetInterval = -1f;

        private OverlapAttack attack;
        private float fireTimer;
        private float resetTimer;

        private void Start()
        {
            ProjectileController controller = GetComponent<ProjectileController>();
            ProjectileDamage damage = GetComponent<ProjectileDamage>();
            TeamFilter team = GetComponent<TeamFilter>();
            attack = new OverlapAttack
            {
                attacker = controller ? controller.owner : null,
                inflictor = gameObject,
                teamIndex = team ? team.teamIndex : TeamIndex.None,
                damage = damageCoefficient * (damage ? damage.damage : 0f),
                isCrit = damage && damage.crit,
                damageType = damage ? damage.damageType : DamageTypeCombo.Generic,
                procCoefficient = overlapProcCoefficient * (controller ? controller.procCoefficient : 1f),
                forceVector = forceVector,
                pushAwayForce = pushAwayForce,
                hitBoxGroup = GetComponent<HitBoxGroup>(),
                hitEffectPrefab = impactEffect
            };
            resetTimer = resetInterval;
        }

        private void FixedUpdate()
        {
            if (attack == null || !NetworkServer.active) return;
            if (resetInterval >= 0f)
            {
                resetTimer -= Time.fixedDeltaTime;
                if (resetTimer <= 0f)
                {
                    resetTimer = resetInterval;
                    attack.ResetIgnoredHealthComponents();
                }
            }
            fireTimer -= Time.fixedDeltaTime;
            if (fireTimer > 0f) return;
            fireTimer = 1f / fireFrequency;
            attack.Fire();
        }
    }
}
