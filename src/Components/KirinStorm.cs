/*
 * Creates a storm object that drops bolts evenly over a duration. Begin and BeginHeated both go
 * through Create, which builds the GameObject and sets the bolt count, interval and optional
 * lead-in delay. FixedUpdate advances age and fires a bolt each time it passes the next interval,
 * and destroys the storm after the last bolt or as soon as the attacker is gone. Each bolt asks
 * Target for a point, fires a blast there, and spawns an impact effect and sound. Heated storms
 * roll crit per bolt from the attacker's body and tag bolts with heatBolt; Begin's storms use one
 * fixed crit.
 */
using System.Collections.Generic;
using R2API;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Components
{
    // Bolts falling on enemies under the cloud, spread evenly over the storm's duration.
    public class KirinStorm : MonoBehaviour
    {
        /// <summary>
        /// Fallback rays start this far above the chosen point and run 20 down, so they reach 10
        /// below it.
        /// </summary>
        private const float groundSearchHeight = 10f;

        private GameObject attacker;
        private CharacterBody attackerBody;
        private TeamIndex team;
        private Vector3 center;
        private float cloudHeight;
        private float radius;
        private float damage;
        private bool crit;
        private bool heat;
        private int bolts;
        private float interval;
        private float age;
        private int boltsDone;

        public static void Begin(GameObject attacker, TeamIndex team, Vector3 center, float cloudHeight, float radius, float damage, bool crit)
        {
            // No delay and no attackerBody, so every bolt uses the crit passed here.
            KirinStorm storm = Create(attacker, team, center, cloudHeight, radius, damage, SasukeStaticValues.kirinBondStormBolts, SasukeStaticValues.kirinBondStormDuration, 0f);
            storm.crit = crit;
        }

        // Bolts paid for with spent Heat; past the bolt cap the damage is folded into the bolts that fall.
        public static void BeginHeated(CharacterBody body, Vector3 center, float cloudHeight, float radius, int boltCount, float damage, float delay)
        {
            if (!NetworkServer.active || !body || boltCount <= 0) return;

            // Surplus bolts become damage. For example, 30 bolts with a cap of 20 at damage 10
            // give 20 bolts of 15, keeping the total at 300.
            int count = Mathf.Min(boltCount, SasukeStaticValues.kirinMaxBolts);
            float each = damage * boltCount / count;
            // A body without a team component fights as the player team.
            TeamIndex bearing = body.teamComponent ? body.teamComponent.teamIndex : TeamIndex.Player;

            KirinStorm storm = Create(body.gameObject, bearing, center, cloudHeight, radius, each, count,
                StormDuration(count), delay);
            storm.attackerBody = body;
            storm.heat = true;
        }

        /// <summary>
        /// Base time plus a per-bolt time for each bolt, counting at most the cap; no bolts means a
        /// duration of 0.
        /// </summary>
        public static float StormDuration(int falling) =>
            falling > 0 ? SasukeStaticValues.kirinStormBaseDuration + Mathf.Min(falling, SasukeStaticValues.kirinMaxBolts) * SasukeStaticValues.kirinStormBoltTime : 0f;

        private static KirinStorm Create(GameObject attacker, TeamIndex team, Vector3 center, float cloudHeight, float radius, float damage, int bolts, float duration, float delay)
        {
            GameObject gameObject = new GameObject("SasukeShippudenKirinStorm");
            KirinStorm storm = gameObject.AddComponent<KirinStorm>();
            storm.transform.position = center;
            storm.attacker = attacker;
            storm.team = team;
            storm.center = center;
            storm.cloudHeight = cloudHeight;
            storm.radius = radius;
            storm.damage = damage;
            storm.bolts = bolts;
            // Max(1, bolts) keeps the interval finite; with 0 bolts the storm removes itself on
            // its first step.
            storm.interval = duration / Mathf.Max(1, bolts);
            // A lead-in (negative age) holds every bolt back, so the footage is onscreen before the first one.
            storm.age = -delay;

            return storm;
        }

        private void FixedUpdate()
        {
            // Bolts not yet fallen are dropped when the attacker no longer exists.
            if (!attacker)
            {
                Destroy(gameObject);
                return;
            }

            age += Time.fixedDeltaTime;
            // Bolt k falls once age reaches k intervals, and several can fall in one step if it
            // spans more than one interval. For example, a delay of 1 and an interval of 0.5 put
            // the first bolt 1.5 after creation.
            while (boltsDone < bolts && age >= (boltsDone + 1) * interval)
            {
                boltsDone++;
                Bolt();
            }

            if (boltsDone >= bolts) Destroy(gameObject);
        }

        /// <summary>
        /// Reused by every Target call and cleared at its start.
        /// </summary>
        private readonly List<HurtBox> candidates = new List<HurtBox>();

        private void Bolt()
        {
            Vector3 target = Target();

            BlastAttack attack = new BlastAttack
            {
                attacker = attacker,
                inflictor = attacker,
                teamIndex = team,
                attackerFiltering = AttackerFiltering.NeverHitSelf,
                position = target,
                radius = SasukeStaticValues.kirinStormBoltRadius,
                falloffModel = BlastAttack.FalloffModel.None,
                baseDamage = damage,
                baseForce = 300f,
                crit = attackerBody ? attackerBody.RollCrit() : crit,
                damageType = DamageTypeCombo.GenericSpecial,
                procCoefficient = 1f
            };
            if (heat) DamageAPI.AddModdedDamageType(attack, SasukeDamage.heatBolt);
            attack.Fire();

            // The effect starts at the absolute cloud height above the target, jittered by up to
            // 15% of the storm radius.
            Vector3 from = new Vector3(target.x, cloudHeight, target.z) + Random.insideUnitSphere * (radius * 0.15f);
            if (SasukeAssets.boltImpactEffect)
            {
                EffectManager.SpawnEffect(
                    SasukeAssets.boltImpactEffect,
                    new EffectData { origin = target, start = from, scale = 3f },
                    true);
            }

            if (SasukeAssets.boltSound)
            {
                EffectManager.SimpleSoundEffect(SasukeAssets.boltSound.index, target, true);
            }
        }

        // A live opponent when one stands in the cloud's reach, otherwise the ground under a point of
        // the cloud itself — the storm strikes with whatever it has instead of going silent.
        private Vector3 Target()
        {
            // Gathers one hurt box per enemy entity within the radius, using the precise entity
            // layer.
            candidates.Clear();
            new SphereSearch
            {
                origin = center,
                radius = radius,
                mask = LayerIndex.entityPrecise.mask,
                queryTriggerInteraction = QueryTriggerInteraction.UseGlobal
            }.RefreshCandidates()
                .FilterCandidatesByHurtBoxTeam(TeamMask.GetEnemyTeams(team))
                .FilterCandidatesByDistinctHurtBoxEntities()
                .GetHurtBoxes(candidates);

            // Bodies that died between two bolts are not targets.
            candidates.RemoveAll(hurtBox => !hurtBox || !hurtBox.healthComponent || !hurtBox.healthComponent.alive);

            if (candidates.Count > 0)
            {
                // Each bolt picks a random survivor, so repeated bolts can hit the same enemy.
                return candidates[Random.Range(0, candidates.Count)].transform.position;
            }

            // The fallback spot lies within 80% of the radius, at the center's height.
            Vector2 spot = Random.insideUnitCircle * (radius * 0.8f);
            Vector3 above = center + new Vector3(spot.x, 0f, spot.y);
            if (Physics.Raycast(above + Vector3.up * groundSearchHeight, Vector3.down, out RaycastHit ground, 20f, LayerIndex.world.mask, QueryTriggerInteraction.Ignore))
            {
                return ground.point;
            }

            // With no ground under the spot, the bolt lands in the air at the center's height.
            return above;
        }
    }
}
