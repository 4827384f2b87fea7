using RoR2;
using RoR2.Networking;
using RoR2.Orbs;
using RoR2.Projectile;
using UnityEngine;
using UnityEngine.Networking;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Components
{
    // The fireball bursts as soon as it meets the world: server side, its path is swept each
    // fixed step, and the moment it would enter solid geometry it is set at the point of
    // contact and its explosion goes off there.
    public class GreatFireballWorldHit : MonoBehaviour
    {
        private ProjectileExplosion explosion;
        private Vector3 last;
        private bool started;

        private void Awake()
        {
            explosion = GetComponent<ProjectileExplosion>();
        }

        private void FixedUpdate()
        {
            if (!NetworkServer.active || !explosion)
            {
                return;
            }

            Vector3 now = transform.position;

            // The first server step only records the position, so there is a segment to sweep from
            // the next step on.
            if (!started)
            {
                started = true;
                last = now;
                return;
            }

            Vector3 step = now - last;
            float distance = step.magnitude;

            if (distance > 0.001f
                && Physics.SphereCast(last, 1.35f, step / distance, out RaycastHit hit, distance, LayerIndex.world.mask, QueryTriggerInteraction.Ignore))
            {
                // The fireball is moved back along its path to where the sphere first touched, so
                // the blast centres at the contact point and not inside the wall.
                transform.position = last + step / distance * hit.distance;
                explosion.Detonate();
                // Disabling stops any second detonation while the projectile is being destroyed.
                enabled = false;
                return;
            }

            last = now;
        }
    }
}
