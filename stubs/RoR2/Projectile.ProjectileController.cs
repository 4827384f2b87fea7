// Stand-in for the game (RoR2)'s RoR2.Projectile.ProjectileController: the members the mod calls, not the real library.
using System;
using UnityEngine;
using UnityEngine.Networking;
using RoR2;
using RoR2.Projectile;
using Object = UnityEngine.Object;

namespace RoR2.Projectile
{
    /// <summary>
    /// A projectile. At Start it spawns its ghost (which follows it). If it has a collider, each
    /// fixed step sweeps its path since the last step (from where it was made, at first) with a
    /// sphere of the collider's radius (else 0.5): the first living enemy hurtbox on the path,
    /// else the ground (y = 0), is an impact, handed to its ProjectileImpactExplosion and
    /// ProjectileSingleTargetImpact.
    /// </summary>
    public partial class ProjectileController : global::UnityEngine.MonoBehaviour
    {
        public GameObject ghostPrefab;
        public GameObject owner;
        internal float procCoefficient = 1f;

        private Vector3 last;

        private void Awake()
        {
            last = transform.position;
        }

        private void Start()
        {
            if (!ghostPrefab) return;
            GameObject ghostObject = Object.Instantiate(ghostPrefab, transform.position, transform.rotation);
            ProjectileGhostController ghost = ghostObject.GetComponent<ProjectileGhostController>();
            if (ghost) ghost.authorityTransform = transform;
        }

        private void FixedUpdate()
        {
            Vector3 now = transform.position;
            Vector3 from = last;
            last = now;
            Collider collider = GetComponentInChildren<Collider>();
            if (!collider || !NetworkServer.active) return;
            float radius = collider.WorldShape(out _, out _, out float shapeRadius) ? shapeRadius : 0.5f;

            Vector3 step = now - from;
            float length = step.magnitude;
            Vector3 direction = length > 0f ? step / length : Vector3.zero;
            TeamFilter filter = GetComponent<TeamFilter>();
            TeamIndex team = filter ? filter.teamIndex : TeamIndex.None;
            HurtBox struck = null;
            float nearest = float.PositiveInfinity;
            Func<Vector3, Vector3> path = point => from + direction * Mathf.Clamp(Vector3.Dot(point - from, direction), 0f, length);
            foreach (HurtBox box in HurtBox.Live())
            {
                HealthComponent victim = box.healthComponent;
                if ((owner && victim.gameObject == owner) || !FriendlyFireManager.ShouldDirectHitProceed(victim, team)) continue;
                if (box.Gap(path, out Vector3 onPath) > radius) continue;
                float along = Vector3.Dot(onPath - from, direction);
                if (along >= nearest) continue;
                nearest = along;
                struck = box;
            }
            if (struck)
            {
                Impact(struck, from + direction * nearest);
                return;
            }
            if (now.y - radius <= 0f && from.y > now.y)
            {
                float t = Mathf.InverseLerp(from.y, now.y, radius);
                Impact(null, Vector3.Lerp(from, now, t));
            }
        }

        // hurtBox is null for the ground.
        private void Impact(HurtBox hurtBox, Vector3 point)
        {
            ProjectileSingleTargetImpact single = GetComponent<ProjectileSingleTargetImpact>();
            if (single) single.OnImpact(hurtBox, point);
            ProjectileImpactExplosion explosion = GetComponent<ProjectileImpactExplosion>();
            if (explosion) explosion.OnImpact(hurtBox, point);
        }
    }
}
