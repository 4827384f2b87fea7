// Stand-in for the game (RoR2)'s RoR2.Projectile.ProjectileSimple: the members the mod calls, not the real library.
using UnityEngine;
using RoR2.Projectile;

namespace RoR2.Projectile
{
    // Flies straight along its forward at desiredForwardSpeed each fixed step; destroyed (no blast) after lifetime.
    public partial class ProjectileSimple : global::UnityEngine.MonoBehaviour
    {
        public float desiredForwardSpeed;
        public float lifetime = 5f;
        public bool updateAfterFiring;

        private float age;

        private void FixedUpdate()
        {
            transform.position += transform.forward * desiredForwardSpeed * Time.fixedDeltaTime;
            age += Time.fixedDeltaTime;
            if (age >= lifetime) Destroy(gameObject);
        }
    }
}
