// Stand-in for the game (RoR2)'s RoR2.Projectile.ProjectileManager: the members the mod calls, not the real library.
using System;
using UnityEngine;
using RoR2;
using RoR2.Projectile;
using Object = UnityEngine.Object;

namespace RoR2.Projectile
{
    /// <summary>
    /// FireProjectile instantiates the prefab at the info's position and rotation, and gives it
    /// its owner, the owner's team (TeamFilter), damage, force and crit (ProjectileDamage), the
    /// speed override (ProjectileSimple) and the target (ProjectileTargetComponent).
    /// </summary>
    public partial class ProjectileManager
    {
        public static ProjectileManager instance { get; set; } = new ProjectileManager();

        public void FireProjectile(FireProjectileInfo fireProjectileInfo)
        {
            if (!fireProjectileInfo.projectilePrefab) return;
            GameObject projectile = Object.Instantiate(fireProjectileInfo.projectilePrefab, fireProjectileInfo.position, fireProjectileInfo.rotation);
            ProjectileController controller = projectile.GetComponent<ProjectileController>();
            if (controller) controller.owner = fireProjectileInfo.owner;
            TeamFilter team = projectile.GetComponent<TeamFilter>();
            if (!team) team = projectile.AddComponent<TeamFilter>();
            team.teamIndex = TeamComponent.GetObjectTeam(fireProjectileInfo.owner);
            ProjectileDamage damage = projectile.GetComponent<ProjectileDamage>();
            if (damage)
            {
                damage.damage = fireProjectileInfo.damage;
                damage.force = fireProjectileInfo.force;
                damage.crit = fireProjectileInfo.crit;
            }
            ProjectileSimple simple = projectile.GetComponent<ProjectileSimple>();
            if (simple && fireProjectileInfo.useSpeedOverride) simple.desiredForwardSpeed = fireProjectileInfo.speedOverride;
            ProjectileTargetComponent target = projectile.GetComponent<ProjectileTargetComponent>();
            if (target && fireProjectileInfo.target) target.target = fireProjectileInfo.target.transform;
        }
    }
}
