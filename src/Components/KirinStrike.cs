/*
 * Creates a single delayed strike. Begin builds the strike object, places the clouds above the
 * center with CloudsOver, and spawns the mark, cloud and dragon effects timed to the wind-up.
 * FixedUpdate counts fixed time to kirinStrikeDelay, then calls Strike once and destroys the
 * object; if the attacker is gone first, nothing fires. Strike fires one stunning blast and draws
 * impact effects for a ring of bolts and for each hit point, capped. It finishes with a camera
 * shake.
 */
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Components
{
    // A single stunning lightning strike that lands after a short wind-up under a gathered cloud.
    public class KirinStrike : MonoBehaviour
    {
        private GameObject attacker;
        private TeamIndex team;
        private Vector3 center;
        private Vector3 clouds;
        private float radius;
        private float damage;
        private bool crit;
        private float age;

        /// <summary>
        /// Caps how many hit points get their own bolt effect.
        /// </summary>
        private const int maxBoltEffects = 12;
        /// <summary>
        /// Ring bolts sit at 360 / 8 = 45° apart.
        /// </summary>
        private const int ringBolts = 8;

        public static void Begin(GameObject attacker, TeamIndex team, Vector3 center, float radius, float damage, bool crit, float stormTime)
        {
            GameObject thunder = new GameObject("SasukeShippudenKirinStrike");
            KirinStrike strike = thunder.AddComponent<KirinStrike>();
            strike.transform.position = center;
            strike.attacker = attacker;
            strike.team = team;
            strike.center = center;
            strike.radius = radius;
            strike.damage = damage;
            strike.crit = crit;
            strike.clouds = CloudsOver(center, radius);

            const float windUpTime = SasukeStaticValues.kirinStrikeDelay;

            // The target's mark lasts as long as the wind-up.
            if (SasukeAssets.kirinMarkEffect)
            {
                EffectManager.SpawnEffect(
                    SasukeAssets.kirinMarkEffect,
                    new EffectData { origin = center, scale = radius, genericFloat = windUpTime },
                    true);
            }

            if (SasukeAssets.kirinCloudEffect)
            {
                EffectManager.SpawnEffect(
                    SasukeAssets.kirinCloudEffect,
                    new EffectData
                    {
                        origin = strike.clouds,
                        scale = radius,
                        genericFloat = windUpTime + Mathf.Max(0.4f, stormTime)
                    },
                    true);
            }

            if (SasukeAssets.kirinDragonEffect)
            {
                EffectManager.SpawnEffect(
                    SasukeAssets.kirinDragonEffect,
                    new EffectData { origin = center, start = strike.clouds, scale = radius, genericFloat = windUpTime },
                    true);
            }
        }

        private void FixedUpdate()
        {
            if (!attacker)
            {
                Destroy(gameObject);
                return;
            }

            age += Time.fixedDeltaTime;
            // The strike fires on the first fixed step at or past the delay, then the object is
            // gone.
            if (age < SasukeStaticValues.kirinStrikeDelay) return;

            Strike();
            Destroy(gameObject);
        }

        private void Strike()
        {
            DamageTypeCombo damageType = DamageTypeCombo.GenericSpecial;
            // Stun1s is added to the special's damage flags, so every hit target is stunned.
            damageType.damageType |= DamageType.Stun1s;

            // The result is kept so hit points can draw their own bolts.
            BlastAttack.Result result = new BlastAttack
            {
                attacker = attacker,
                inflictor = attacker,
                teamIndex = team,
                attackerFiltering = AttackerFiltering.NeverHitSelf,
                position = center,
                radius = radius,
                falloffModel = BlastAttack.FalloffModel.None,
                baseDamage = damage,
                baseForce = 1000f,
                crit = crit,
                damageType = damageType,
                procCoefficient = 1f
            }.Fire();

            if (SasukeAssets.kirinStrikeEffect)
            {
                EffectManager.SpawnEffect(
                    SasukeAssets.kirinStrikeEffect,
                    new EffectData { origin = center, start = clouds, scale = radius },
                    true);
            }

            if (SasukeAssets.kirinStrikeSound)
            {
                EffectManager.SimpleSoundEffect(SasukeAssets.kirinStrikeSound.index, center, true);
            }

            // A ring of bolts around the strike, then one bolt onto each hit point, up to a cap.
            if (SasukeAssets.boltImpactEffect)
            {
                for (int i = 0; i < ringBolts; i++)
                {
                    // Ring points lie at 70% of the radius, and each bolt starts at 80% of that
                    // offset under the clouds. For example, radius 10 gives a 7 ground offset and
                    // a 5.6 cloud offset.
                    Vector3 offset = Quaternion.Euler(0f, i * 360f / ringBolts, 0f) * Vector3.forward * (radius * 0.7f);
                    SpawnBolt(SkyBolts.OnGround(center + offset), clouds + offset * 0.8f);
                }

                // Missing hit points give no extra bolts; otherwise at most 12 are drawn.
                int boltEffects = result.hitPoints != null ? Mathf.Min(result.hitPoints.Length, maxBoltEffects) : 0;
                for (int i = 0; i < boltEffects; i++)
                {
                    Vector3 hit = result.hitPoints[i].hitPosition;
                    // Each hit's bolt falls from cloud height straight above it, jittered by up to
                    // 15% of the radius.
                    SpawnBolt(hit, new Vector3(hit.x, clouds.y, hit.z) + Random.insideUnitSphere * (radius * 0.15f));
                }
            }

            // Shake with amplitude 3 at frequency 30 for 0.5, reaching 2.5 times the radius. For
            // example, radius 8 gives 20.
            ShakeEmitter.CreateSimpleShakeEmitter(
                center,
                new Wave { amplitude = 3f, frequency = 30f, cycleOffset = 0f },
                0.5f,
                radius * 2.5f,
                true);
        }

        // The overcast hangs over the struck spot, higher for a wider strike.
        public static Vector3 CloudsOver(Vector3 center, float radius) => center + Vector3.up * (KirinDragon.cloudHeight * radius);

        /// <summary>
        /// Only called inside the boltImpactEffect check, so the effect is known to exist here.
        /// </summary>
        private static void SpawnBolt(Vector3 point, Vector3 from)
        {
            EffectManager.SpawnEffect(
                SasukeAssets.boltImpactEffect,
                new EffectData { origin = point, start = from, scale = 2f },
                true);
        }
    }
}
