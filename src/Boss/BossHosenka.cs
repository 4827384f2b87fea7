/*
 * a timed fireball volley. On entry the boss faces the target. At 0.315 s (35% of 0.9) Throw runs
 * once, and at 0.9 s the authority returns to the main state. Throw runs only on the server and
 * lays out one landing spot per fireball. The first spot is on the ground under the target; the
 * rest fan out ±40° around the heading at roughly the target's distance. Each spot gets a fire
 * visual and a blast scheduled 1.3 s later through BossStrike.After. Spots marked steel then spark
 * and, 0.7 s after that, call Shuriken, which throws at the nearest foe within 40 units.
 */
using System;
using EntityStates;
using RoR2;
using SasukeShippudenMod.Modules;
using SasukeShippudenMod.Survivors.SasukeShippuden.CursedSeal;
using UnityEngine;
using UnityEngine.Networking;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Boss
{
    // the passing fire shuriken. a spread of mouth fireballs lands around the player, one on
    // the player's spot, each bursting into fire. some of them hide steel shuriken that fly
    // out at the nearest foe a moment later.
    public class BossHosenka : BossState
    {
        /// <summary>
        /// makes Throw run once, even though the age check stays true on later ticks.
        /// </summary>
        private bool thrown;

        public override void OnEnter()
        {
            base.OnEnter();
            CharacterBody target = base.TargetBody;
            if (target)
            {
                Face(target.footPosition);
            }
            Play("KatonFireball", 0.9f, 0.05f, "BufferEmpty");
            StormVoice.Say(base.gameObject, SasukeVoiceLines.Grunt, 0.6f, false);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            Hold();
            if (!thrown && base.fixedAge >= 0.9f * 0.35f)
            {
                thrown = true;
                Util.PlaySound(SasukeSounds.fireBreath, base.gameObject);
                Throw();
            }
            if (base.isAuthority && base.fixedAge >= 0.9f)
            {
                outer.SetNextStateToMain();
            }
        }

        private void Throw()
        {
            if (!NetworkServer.active)
            {
                return;
            }
            CharacterBody target = base.TargetBody;
            Transform mouth = Child("MouthPoint");
            Vector3 origin = (mouth ? mouth.position : base.characterBody.corePosition + Forward * 2f);
            Vector3 aim = (target ? GroundUnder(target) : base.characterBody.footPosition + Forward * 15f);
            Vector3 heading = BossStrike.Flat(aim - base.characterBody.footPosition);
            float distance = heading.magnitude;
            heading = (distance > 0.5f ? heading / distance : Forward);
            // counts living players, at least 1, and uses 1 when no run exists.
            int players = (Run.instance ? Mathf.Max(1, Run.instance.livingPlayerCount) : 1);
            // adds one fireball per extra player: 1 player gives 6, 3 players give 8.
            int count = 6 + (players - 1);
            // steel starts at 2 plus one per extra player, capped at count − 1 because fireball 0
            // never hides one. One player gives 2 steel out of 6.
            int steelLeft = Mathf.Min(count - 1, 2 + (players - 1));
            for (int i = 0; i < count; i++)
            {
                // steel goes to odd indices, or to any index once the fireballs left are no more
                // than the steel still owed, so the full quota is always placed. With count 6 and
                // 2 steel, indices 1 and 3 are steel. With count 8 and 4 steel, indices 1, 3, 5
                // and 7 are.
                bool steel = i > 0 && steelLeft > 0 && (i % 2 == 1 || count - i <= steelLeft);
                if (steel)
                {
                    steelLeft--;
                }
                Vector3 spot = aim;
                if (i > 0)
                {
                    // indices 1..count−1 spread evenly from −40° to 40°, plus up to 6° of jitter.
                    // For count 6, (i − 1)/4 gives −40, −20, 0, 20 and 40.
                    float angle = Mathf.Lerp(-40f, 40f, (i - 1f) / Mathf.Max(1f, count - 2)) + UnityEngine.Random.Range(-6f, 6f);
                    // reach varies by up to 8.4 units around the target distance but is never
                    // under 6.
                    float reach = Mathf.Max(6f, distance + UnityEngine.Random.Range(-8.400001f, 8.400001f));
                    spot = base.characterBody.footPosition + Quaternion.Euler(0f, angle, 0f) * heading * reach;
                }
                Vector3 ground = BossVfx.Ground(spot, 12f, 60f);
                BossVfx.Fire(origin, ground, 1.3f, 1.3f, UnityEngine.Random.Range(4f, 9f));
                // owner and steel are fresh variables on each pass of the loop, so each delayed
                // callback keeps its own values. The callbacks do nothing if the body is gone by
                // then.
                CharacterBody owner = base.characterBody;
                BossStrike.After(1.3f, delegate
                {
                    if (owner)
                    {
                        BossStrike.Blast(owner, ground, 5f, 2f, 900f, 500f, BossStrike.Burning(DamageTypeCombo.Generic), 1f);
                        if (steel)
                        {
                            if (SasukeAssets.hitSparkEffect)
                            {
                                EffectManager.SpawnEffect(SasukeAssets.hitSparkEffect, new EffectData
                                {
                                    origin = ground + Vector3.up * 1.2f,
                                    scale = 2.5f
                                }, transmit: true);
                            }
                            BossStrike.After(0.7f, () => Shuriken(owner, ground + Vector3.up * 1.2f));
                        }
                    }
                });
            }
            SasukeBossClouds.Raise(base.characterBody);
        }

        private static void Shuriken(CharacterBody owner, Vector3 from)
        {
            if (!owner)
            {
                return;
            }
            CharacterBody nearest = null;
            // 1600 is 40 squared, so only foes within 40 units are considered. With none in range,
            // nothing is thrown.
            float best = 1600f;
            // uses the Monster team when the body has no team component.
            TeamIndex exceptTeam = (owner.teamComponent ? owner.teamComponent.teamIndex : TeamIndex.Monster);
            foreach (CharacterBody item in BossStrike.Foes(exceptTeam))
            {
                float sqrMagnitude = (item.corePosition - from).sqrMagnitude;
                if (sqrMagnitude < best)
                {
                    best = sqrMagnitude;
                    nearest = item;
                }
            }
            if (!nearest)
            {
                return;
            }
            Vector3 direction = (nearest.corePosition - from).normalized;
            // aims 6 units past the foe, so the line passes through the foe instead of stopping at
            // it.
            Vector3 target = nearest.corePosition + direction * 6f;
            if (SasukeAssets.hitSparkEffect)
            {
                EffectManager.SpawnEffect(SasukeAssets.hitSparkEffect, new EffectData
                {
                    origin = from,
                    scale = 2f
                }, transmit: true);
            }
            BossVfx.Shuriken(from, target, 0.45f);
            BossStrike.After(0.27f, delegate
            {
                if (owner)
                {
                    // after 0.27 s, foes within 1.4 of the line from the spark to the aim point
                    // are hit and pushed along the throw direction. A null hit set means every foe
                    // on the line is struck.
                    BossStrike.Hit(owner, (CharacterBody body) => BossStrike.NearLine(from, target, 1.4f, body), 1.5f, (CharacterBody body) => direction * 500f, DamageTypeCombo.Generic, 1f, null, SasukeAssets.hitSparkEffect);
                }
            });
        }

        public override void OnExit()
        {
            Release(0.2f);
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Death;
        }
    }
}
