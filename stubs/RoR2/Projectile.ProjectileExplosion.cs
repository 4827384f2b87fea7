// Stand-in for the game (RoR2)'s RoR2.Projectile.ProjectileExplosion: the members the mod calls, not the real library.
using UnityEngine;
using UnityEngine.Networking;
using RoR2;
using RoR2.Projectile;

namespace RoR2.Projectile
{
    /// <summary>
    /// A projectile's blast. Detonate (once) runs DetonateServer through the
    /// On.RoR2.Projectile.ProjectileExplosion.DetonateServer hooks and destroys the projectile. The
    /// game's DetonateServer spawns explosionEffect and fires a BlastAttack at the projectile:
    /// blastRadius, ProjectileDamage's damage × blastDamageCoefficient, its crit and damageType, the
    /// owner as attacker, the TeamFilter's team, bonusBlastForce.
    /// </summary>
    public partial class ProjectileExplosion : global::UnityEngine.MonoBehaviour
    {
        public bool applyDot;
        public float blastDamageCoefficient = 1f;
        public GameObject blastImpactEffect;
        public float blastProcCoefficient = 1f;
        public float blastRadius;
        public Vector3 bonusBlastForce;
        public GameObject childrenProjectilePrefab;
        public GameObject explosionEffect;
        public BlastAttack.FalloffModel falloffModel = BlastAttack.FalloffModel.None;
        public bool fireChildren;

        private bool detonated;

        public void Detonate()
        {
            if (detonated) return;
            detonated = true;
            if (NetworkServer.active) global::On.RoR2.Projectile.ProjectileExplosion.RunDetonateServer(this, self => self.DetonateServer());
            Destroy(gameObject);
        }

        protected virtual void DetonateServer()
        {
            if (explosionEffect) EffectManager.SpawnEffect(explosionEffect, new EffectData { origin = transform.position, scale = blastRadius }, true);
            ProjectileDamage damage = GetComponent<ProjectileDamage>();
            if (!damage) return;
            ProjectileController controller = GetComponent<ProjectileController>();
            TeamFilter team = GetComponent<TeamFilter>();
            new BlastAttack
            {
                position = transform.position,
                radius = blastRadius,
                baseDamage = damage.damage * blastDamageCoefficient,
                baseForce = damage.force * blastDamageCoefficient,
                bonusForce = bonusBlastForce,
                crit = damage.crit,
                damageColorIndex = damage.damageColorIndex,
                damageType = damage.damageType,
                attacker = controller ? controller.owner : null,
                inflictor = gameObject,
                teamIndex = team ? team.teamIndex : TeamIndex.None,
                procCoefficient = (controller ? controller.procCoefficient : 1f) * blastProcCoefficient,
                falloffModel = falloffModel
            }.Fire();
        }
    }
}
