/*
 * runs two straight ground dashes at the target and a closing blast, as a small phase machine.
 * OnEnter attaches the chidori effect to the "ChidoriPoint" child and calls Next, which sets up
 * each dash. FixedUpdate then moves through three phases: a 0.8 s wind-up, a dash that drags the
 * feet from start to end, and after the second dash a 1.6 s end phase with a blast. Each phase
 * change resets stepAt, so phase time is always fixedAge minus stepAt. The charge counter decides
 * whether a finished dash leads to another wind-up or to the end.
 */
using System.Collections.Generic;
using EntityStates;
using RoR2;
using SasukeShippudenMod.Modules;
using SasukeShippudenMod.Survivors.SasukeShippuden.CursedSeal;
using UnityEngine;
using UnityEngine.Networking;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Boss
{
    // two charges at the target, each foe struck at most once per charge. the second charge is
    // aimed the instant the first one ends, from wherever the boss has come to rest.
    public class BossChidoriCharge : BossState
    {
        /// <summary>
        /// starts at -1 so the first Next makes it 0. The state finishes after charge 1, which
        /// gives exactly two dashes.
        /// </summary>
        private int charge = -1;

        private bool running;

        private bool ending;

        /// <summary>
        /// fixedAge at which the current wind-up, dash or end phase began.
        /// </summary>
        private float stepAt;

        /// <summary>
        /// distance walkable along way for the current dash, as Clear measured it. The dash's
        /// progress rate is also based on it.
        /// </summary>
        private float length;

        private Vector3 start;

        private Vector3 end;

        private Vector3 way;

        /// <summary>
        /// emptied in Next, so a foe is struck at most once per dash but can be struck again by the
        /// second dash.
        /// </summary>
        private readonly HashSet<HealthComponent> struck = new HashSet<HealthComponent>();

        private GameObject chidori;

        /// <summary>
        /// true only during a wind-up, before the dash starts and outside the end phase.
        /// </summary>
        internal bool WindingUp => !running && !ending;

        public override void OnEnter()
        {
            base.OnEnter();
            Say(SasukeVoiceLines.Chidori, true);
            Transform point = Child("ChidoriPoint");
            // the effect is only made when both the prefab and the child exist. OnExit destroys it
            // however the state ends.
            if (SasukeAssets.chidoriPrefab && point)
            {
                chidori = Object.Instantiate(SasukeAssets.chidoriPrefab, point);
                chidori.transform.localPosition = Vector3.zero;
                chidori.transform.localScale = Vector3.one * 2f;
                if (SasukeBossMechanics.Cursed(base.characterBody))
                {
                    SasukeBossMechanics.Blacken(chidori);
                }
            }
            // the first wind-up begins on entry, so its 0.8 s counts from here.
            Next();
        }

        private void Next()
        {
            charge++;
            running = false;
            stepAt = base.fixedAge;
            struck.Clear();
            start = BossVfx.Ground(base.characterBody.footPosition, 2f, 8f);
            CharacterBody target = base.TargetBody;
            // with no target, the dash aims 20 units ahead of the boss.
            Vector3 aim = (target ? target.footPosition : start + Forward * 20f);
            way = BossStrike.Flat(aim - start);
            float distance = way.magnitude;
            // when the target is closer than 0.5 units on the flat, normalising would be unstable,
            // so the current facing is used instead.
            way = (distance > 0.5f ? way / distance : Forward);
            // the requested length is the target distance plus 10 units of overshoot, clamped to
            // 12..50. Clear then shortens it. Examples: 30 away gives 40, 60 away gives 50, and 1
            // away gives 12.
            length = Clear(start, way, Mathf.Clamp(distance + 10f, 12f, 50f));
            end = BossVfx.Ground(start + way * length, 4f, 8f);
            Face(end);
            Play("ChidoriStart", 0.8f, 0.05f, "BufferEmpty");
            Util.PlaySound(CursedSealSounds.chidoriGather, base.gameObject);
        }

        /// <summary>
        /// samples the ground every 1.5 units by casting down 10 units from 4 units above each
        /// point. At the first sample with no ground, or a height jump over 2.5 from the previous
        /// sample, it returns step minus 3 (two samples back), floored at 0. Example: with most 40
        /// and a ledge at step 9, it returns 6. If every sample passes, it returns most.
        /// </summary>
        private static float Clear(Vector3 from, Vector3 way, float most)
        {
            Vector3 last = from;
            for (float step = 1.5f; step <= most; step += 1.5f)
            {
                RaycastHit hitInfo;
                if (!Physics.Raycast(from + way * step + Vector3.up * 4f, Vector3.down, out hitInfo, 10f, LayerIndex.world.mask, QueryTriggerInteraction.Ignore) || Mathf.Abs(hitInfo.point.y - last.y) > 2.5f)
                {
                    return Mathf.Max(0f, step - 3f);
                }
                last = hitInfo.point;
            }
            return most;
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (ending)
            {
                Hold();
                // the end phase lasts twice the wind-up, 1.6 s. Only the authority changes state.
                if (base.isAuthority && base.fixedAge - stepAt >= 0.8f * 2f)
                {
                    outer.SetNextStateToMain();
                }
                return;
            }
            if (!running)
            {
                Hold();
                // after 0.8 s the dash begins, and stepAt is reset so progress starts at 0.
                if (!(base.fixedAge - stepAt < 0.8f))
                {
                    running = true;
                    stepAt = base.fixedAge;
                    Play("ChidoriDash", 0.4f, 0.04f, "BufferEmpty");
                    Util.PlaySound(SasukeSounds.chidoriDash, base.gameObject);
                }
                return;
            }
            // progress is elapsed time times 80 over length, so the dash moves at 80 units per
            // second; a 40-unit dash takes 0.5 s. Max(1, length) avoids dividing by zero, so a
            // length of 0 finishes in 1/80 s.
            float progress = Mathf.Clamp01((base.fixedAge - stepAt) * 80f / Mathf.Max(1f, length));
            Vector3 at = Vector3.Lerp(start, end, progress);
            PlaceFeet(at);
            if (NetworkServer.active)
            {
                // damage is dealt only on the server. The struck set stops a foe in the circle
                // from being hit again on each later tick.
                BossStrike.Hit(base.characterBody, (CharacterBody body) => BossStrike.InCircle(at, 2f + base.characterBody.radius, body, 5f, 3f), 4f, BossStrike.Away(at, 900f, 500f), BossStrike.Stunning(DamageTypeCombo.Generic), 1f, struck, SasukeAssets.hitSparkEffect);
            }
            if (!(progress < 1f))
            {
                // after dash 0, Next starts a fresh wind-up from the ground under the current
                // feet. After dash 1, the end phase begins.
                if (charge < 1)
                {
                    Next();
                    return;
                }
                ending = true;
                stepAt = base.fixedAge;
                Play("ChidoriEnd", 0.8f, 0.04f, "BufferEmpty");
                Util.PlaySound(SasukeSounds.chidoriBlast, base.gameObject);
                if (NetworkServer.active)
                {
                    // the blast lands 2 units beyond the dash end, along the dash direction.
                    Vector3 blastAt = end + way * 2f;
                    BossStrike.Blast(base.characterBody, blastAt, 6f, 3f, 1600f, 500f, BossStrike.Stunning(DamageTypeCombo.Generic), 1f);
                    if (SasukeAssets.chidoriBurstEffect)
                    {
                        EffectManager.SpawnEffect(SasukeAssets.chidoriBurstEffect, new EffectData
                        {
                            origin = blastAt + Vector3.up,
                            scale = 6f
                        }, transmit: true);
                    }
                    BossStrike.Shake(blastAt, 2f, 0.3f, 40f);
                }
            }
        }

        public override void OnExit()
        {
            if (chidori)
            {
                Object.Destroy(chidori);
            }
            Release(0.2f);
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            // only a Death-priority interrupt can cut the charge short.
            return InterruptPriority.Death;
        }
    }
}
