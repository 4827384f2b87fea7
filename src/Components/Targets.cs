using RoR2;
using UnityEngine;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Components
{
    internal static class Targets
    {
        // Is a living hurtbox that may be hit standing within the radius of the point? The
        // body itself doesn't count.
        public static bool EnemyNear(GameObject self, TeamIndex team, Vector3 point, float radius)
        {
            HealthComponent selfHealth = self ? self.GetComponent<HealthComponent>() : null;

            // Trigger colliders are included, since hurtboxes are often triggers. Friendly-fire
            // rules decide whether a teammate counts.
            foreach (Collider collider in Physics.OverlapSphere(point, radius, LayerIndex.entityPrecise.mask, QueryTriggerInteraction.Collide))
            {
                HurtBox hurtBox = collider.GetComponent<HurtBox>();
                if (hurtBox && hurtBox.healthComponent && hurtBox.healthComponent.alive
                    && hurtBox.healthComponent != selfHealth
                    && FriendlyFireManager.ShouldDirectHitProceed(hurtBox.healthComponent, team))
                {
                    return true;
                }
            }

            return false;
        }

        // Where the aim meets world geometry or a body within range, or the end of the range.
        public static Vector3 AimPoint(GameObject self, Ray aim, float range)
        {
            // The cast skips the caster's own colliders and passes through triggers.
            if (Util.CharacterRaycast(self, aim, out RaycastHit hit, range, LayerIndex.world.mask | LayerIndex.entityPrecise.mask, QueryTriggerInteraction.Ignore))
            {
                return hit.point;
            }

            return aim.GetPoint(range);
        }
    }
}
