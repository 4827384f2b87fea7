// Stand-in for the game (RoR2)'s RoR2.Projectile.FireProjectileInfo: the members the mod calls, not the real library.
using UnityEngine;
using RoR2.Projectile;

namespace RoR2.Projectile
{
    // What ProjectileManager.FireProjectile needs; speedOverride replaces the prefab's speed once set.
    public partial struct FireProjectileInfo
    {
        public FireProjectileInfo() { }
        public bool crit;
        public float damage;
        public float force;
        public GameObject owner;
        public Vector3 position;
        public GameObject projectilePrefab;
        public Quaternion rotation = Quaternion.identity;
        public GameObject target;
        internal bool useSpeedOverride;
        private float speed;

        public float speedOverride
        {
            get => speed;
            set
            {
                useSpeedOverride = true;
                speed = value;
            }
        }
    }
}
