// Stand-in for the game (RoR2)'s RoR2.Projectile.ProjectileImpactExplosion: the members the mod calls, not the real library.
using UnityEngine;
using RoR2;
using RoR2.Projectile;

namespace RoR2.Projectile
{
    /// <summary>
    /// Explodes (ProjectileExplosion.Detonate) when its lifetime runs out, on striking an enemy if
    /// destroyOnEnemy, and on striking the ground if destroyOnWorld. timerAfterImpact is not modelled.
    /// </summary>
    public partial class ProjectileImpactExplosion : ProjectileExplosion
    {
        public bool destroyOnEnemy = true;
        public bool destroyOnWorld;
        public GameObject impactEffect;
        public bool impactOnWorld = true;
        public float lifetime;
        public bool timerAfterImpact;

        private float age;

        private void FixedUpdate()
        {
            age += Time.fixedDeltaTime;
            if (lifetime > 0f && age >= lifetime) Detonate();
        }

        internal void OnImpact(HurtBox hurtBox, Vector3 point)
        {
            bool hits = hurtBox ? destroyOnEnemy : destroyOnWorld;
            if (!hits) return;
            if (impactEffect) EffectManager.SimpleImpactEffect(impactEffect, point, -transform.forward, true);
            transform.position = point;
            Detonate();
        }
    }
}
