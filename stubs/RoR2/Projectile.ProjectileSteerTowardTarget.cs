// Stand-in for the game (RoR2)'s RoR2.Projectile.ProjectileSteerTowardTarget: the members the mod calls, not the real library.
using UnityEngine;
using RoR2.Projectile;

namespace RoR2.Projectile
{
    // Turns the projectile toward its ProjectileTargetComponent's target at rotationSpeed degrees a second.
    public partial class ProjectileSteerTowardTarget : global::UnityEngine.MonoBehaviour
    {
        public float rotationSpeed;

        private void FixedUpdate()
        {
            ProjectileTargetComponent targeting = GetComponent<ProjectileTargetComponent>();
            Transform target = targeting ? targeting.target : null;
            if (!target) return;
            Vector3 to = target.position - transform.position;
            if (to == Vector3.zero) return;
            transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(to), rotationSpeed * Time.fixedDeltaTime);
        }
    }
}
