// Stand-in for the game (RoR2)'s RoR2.Projectile.ProjectileTargetComponent: the members the mod calls, not the real library.
using UnityEngine;
using RoR2.Projectile;

namespace RoR2.Projectile
{
    // The transform a projectile steers toward.
    public partial class ProjectileTargetComponent : global::UnityEngine.MonoBehaviour
    {
        internal Transform target;
    }
}
