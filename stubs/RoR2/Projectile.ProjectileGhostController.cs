// Stand-in for the game (RoR2)'s RoR2.Projectile.ProjectileGhostController: the members the mod calls, not the real library.
using UnityEngine;
using RoR2.Projectile;

namespace RoR2.Projectile
{
    // A projectile's look: it follows its projectile (authorityTransform) and goes when the projectile does.
    public partial class ProjectileGhostController : global::UnityEngine.MonoBehaviour
    {
        public bool inheritScaleFromProjectile;
        internal Transform authorityTransform;

        private void Update()
        {
            if (!authorityTransform)
            {
                Destroy(gameObject);
                return;
            }
            transform.SetPositionAndRotation(authorityTransform.position, authorityTransform.rotation);
            if (inheritScaleFromProjectile) transform.localScale = authorityTransform.localScale;
        }
    }
}
