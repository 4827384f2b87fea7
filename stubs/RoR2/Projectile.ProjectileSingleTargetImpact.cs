// Stand-in for the game (RoR2)'s RoR2.Projectile.ProjectileSingleTargetImpact: the members the mod calls, not the real library.
using UnityEngine;
using RoR2;
using RoR2.Projectile;

namespace RoR2.Projectile
{
    // On striking an enemy it deals the projectile's damage to that one body; any impact then ends the projectile.
    public partial class ProjectileSingleTargetImpact : global::UnityEngine.MonoBehaviour
    {
        internal void OnImpact(HurtBox hurtBox, Vector3 point)
        {
            ProjectileDamage damage = GetComponent<ProjectileDamage>();
            ProjectileController controller = GetComponent<ProjectileController>();
            if (hurtBox && damage)
            {
                hurtBox.healthComponent.TakeHit(new DamageInfo
                {
                    attacker = controller ? controller.owner : null,
                    inflictor = gameObject,
                    damage = damage.damage,
                    crit = damage.crit,
                    force = transform.forward * damage.force,
                    position = point,
                    procCoefficient = controller ? controller.procCoefficient : 1f,
                    damageColorIndex = damage.damageColorIndex,
                    damageType = damage.damageType,
                    inflictedHurtbox = hurtBox
                });
            }
            Destroy(gameObject);
        }
    }
}
