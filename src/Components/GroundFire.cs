/*
 * Hooks server-side projectile detonation and, for a projectile that carries a GroundFireSource,
 * casts a ray down from the blast to find ground. If ground is found, it leaves a GroundFire zone
 * at the hit point. The zone copies the projectile's owner, team and crit, and converts its damage
 * into a per-tick value. On the server the zone's FixedUpdate fires one blast per interval until
 * Ticks burns are done, then destroys itself; on any other peer the zone destroys itself at once.
 * Init installs the hook, and nothing ignites until it has run.
 */
using RoR2;
using RoR2.Projectile;
using UnityEngine;
using UnityEngine.Networking;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Components
{
    // A burning zone left on the ground where a marked projectile detonates, ticking every half second.
    public class GroundFire : MonoBehaviour
    {
        /// <summary>
        /// Number of burns a zone makes. For example, a duration of 3 with an interval of 0.5
        /// rounds to 6 ticks.
        /// </summary>
        private static int Ticks => Mathf.RoundToInt(SasukeStaticValues.groundFireDuration / SasukeStaticValues.groundFireInterval);

        private GameObject owner;
        private TeamIndex team;
        private float damage;
        private float radius;
        private bool crit;
        private float age;
        private int ticksDone;

        /// <summary>
        /// Each call adds one more subscription, so calling it again would light a second fire per
        /// detonation.
        /// </summary>
        public static void Init()
        {
            On.RoR2.Projectile.ProjectileExplosion.DetonateServer += ProjectileExplosion_DetonateServer;
        }

        private static void ProjectileExplosion_DetonateServer(On.RoR2.Projectile.ProjectileExplosion.orig_DetonateServer orig, ProjectileExplosion self)
        {
            // The original detonation runs first, so the projectile's own blast lands before any
            // fire is considered.
            orig(self);

            // A destroyed or missing explosion yields no source, and then nothing is lit.
            GroundFireSource source = self ? self.GetComponent<GroundFireSource>() : null;
            if (source) Ignite(self, source);
        }

        private static void Ignite(ProjectileExplosion explosion, GroundFireSource source)
        {
            // Black flames are earthbound: without ground within reach, no fire is lit.
            // The ray starts half a unit above the blast and reaches half a unit past the source's
            // reach, so ground exactly at reach still counts.
            if (!Physics.Raycast(explosion.transform.position + Vector3.up * 0.5f, Vector3.down, out RaycastHit ground, source.reach + 0.5f, LayerIndex.world.mask, QueryTriggerInteraction.Ignore))
            {
                return;
            }

            // Controller and team filter are optional; missing ones fall back to no owner and
            // TeamIndex.None below.
            ProjectileController controller = explosion.GetComponent<ProjectileController>();
            ProjectileDamage damageComponent = explosion.GetComponent<ProjectileDamage>();
            TeamFilter team = explosion.GetComponent<TeamFilter>();

            // Without a damage base there is nothing for the fire to spend.
            if (!damageComponent) return;

            GameObject fire = new GameObject("SasukeShippudenGroundFire");
            GroundFire zone = fire.AddComponent<GroundFire>();
            zone.transform.position = ground.point;
            zone.owner = controller ? controller.owner : null;
            zone.team = team ? team.teamIndex : TeamIndex.None;
            // The projectile's damage already carries the source's coefficient, so dividing by it
            // and multiplying by the fire coefficient rescales it. For example, damage 30, source
            // coefficient 3 and fire coefficient 0.5 give 5 per tick.
            zone.damage = damageComponent.damage * SasukeStaticValues.groundFireDamageCoefficient / source.damageCoefficient;
            zone.radius = source.radius;
            zone.crit = damageComponent.crit;

            // The effect is scaled to the zone's radius and given the burn duration through
            // genericFloat.
            if (SasukeAssets.groundFireEffect)
            {
                EffectManager.SpawnEffect(
                    SasukeAssets.groundFireEffect,
                    new EffectData { origin = ground.point, scale = source.radius, genericFloat = SasukeStaticValues.groundFireDuration },
                    true);
            }

            if (SasukeAssets.groundFireSound)
            {
                EffectManager.SimpleSoundEffect(SasukeAssets.groundFireSound.index, ground.point, true);
            }
        }

        private void FixedUpdate()
        {
            // Zones are only driven on the server; any other copy removes itself on its first
            // fixed step.
            if (!NetworkServer.active)
            {
                Destroy(gameObject);
                return;
            }

            age += Time.fixedDeltaTime;
            // Tick k fires once age reaches k intervals, so the first burn comes one interval
            // after ignition. The loop catches up if one fixed step spans several intervals.
            while (ticksDone < Ticks && age >= (ticksDone + 1) * SasukeStaticValues.groundFireInterval)
            {
                ticksDone++;
                Burn();
            }

            // The zone removes itself right after its final tick.
            if (ticksDone >= Ticks) Destroy(gameObject);
        }

        private void Burn()
        {
            // Flat damage over the whole radius with no knockback, and it never hits the owner.
            BlastAttack attack = new BlastAttack
            {
                attacker = owner,
                inflictor = owner,
                teamIndex = team,
                attackerFiltering = AttackerFiltering.NeverHitSelf,
                position = transform.position,
                radius = radius,
                falloffModel = BlastAttack.FalloffModel.None,
                baseDamage = damage,
                baseForce = 0f,
                crit = crit,
                damageType = SasukeDamage.Burning(DamageTypeCombo.GenericSecondary),
                procCoefficient = SasukeStaticValues.groundFireProcCoefficient
            };
            // The attack is passed to MarkFire before Fire, so whatever it adds is part of the
            // attack when it lands.
            SasukeDamage.MarkFire(attack);

            attack.Fire();
        }
    }
}
