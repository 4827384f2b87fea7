// Stand-in for the game (RoR2)'s RoR2.Projectile.ProjectileDamage: the members the mod calls, not the real library.
using UnityEngine;
using RoR2;
using RoR2.Projectile;

namespace RoR2.Projectile
{
    // The damage a projectile carries, set by ProjectileManager.FireProjectile.
    public partial class ProjectileDamage : global::UnityEngine.MonoBehaviour
    {
        public bool crit;
        public float damage;
        internal float force;
        internal DamageColorIndex damageColorIndex;
        public DamageTypeCombo damageType;
    }
}
