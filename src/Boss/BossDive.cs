/*
 * Runs two chidori dives inside one state. OnEnter spawns the hand effect, orders the prey list
 * and calls Next, which starts each dive. FixedUpdate then moves through three steps: Gather rises
 * toward a point 16 m over the prey and locks the strike spot at 0.9 s, Fall drops him beside that
 * spot over 0.3 s from the 1.5 s mark, and Recover follows the impact. Strike ends each fall:
 * after the first dive, Recover waits 0.7 s and calls Next again, and after the second the
 * authority switches to BossRest. Damage, the ground run and effects run on the server only, while
 * state changes and ungrounding run on the authority only.
 */
using System.Collections.Generic;
using EntityStates;
using KinematicCharacterController;
using RoR2;
using SasukeShippudenMod.Survivors.SasukeShippuden.CursedSeal;
using UnityEngine;
using UnityEngine.Networking;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Boss
{
    // Chidori, both times: he rises over a prey while the charge gathers, locks the spot under it,
    // drops beside it and bursts there with a stun. The second dive goes for the next prey, and
    // after it he rests in the end pose.
    public class BossDive : BossState
    {
        public override void OnEnter()
        {
            base.OnEnter();
            Say(SasukeVoiceLines.FormFinisher, true);
            Transform point = Child("ChidoriPoint");
            if (CursedSealContent.chidoriPrefab && point)
            {
                chidori = UnityEngine.Object.Instantiate(CursedSealContent.chidoriPrefab, point);
                chidori.transform.localPosition = Vector3.zero;
                chidori.transform.localScale = Vector3.one * 2f;
            }
            // the target first, then every other foe
            if (TargetBody)
            {
                preys.Add(TargetBody);
            }
            foreach (CharacterBody body in Foes())
            {
                if (!preys.Contains(body))
                {
                    preys.Add(body);
                }
            }
            Next();
        }

        void Next()
        {
            // dive starts at -1, so the first call makes it 0 and the second makes it 1. Recover
            // and Strike both test dive < 1 to tell the two dives apart.
            dive++;
            step = Step.Gather;
            stepAt = fixedAge;
            lockedOn = false;
            // drop the dead
            preys.RemoveAll((CharacterBody each) => !each || !each.healthComponent || !each.healthComponent.alive);
            // Indexing by dive picks the first live prey on dive 0 and the second on dive 1. With
            // one prey left, 1 % 1 wraps back to that same prey, and with none, prey is null.
            prey = preys.Count > 0 ? preys[dive % preys.Count] : null;
            // begin keeps this dive's starting point for the landing offset, while from is moved
            // again when the fall starts.
            from = begin = characterBody.footPosition;
            Play("SealAirChidoriStart", 1.5f, 0.08f);
            Util.PlaySound(CursedSealSounds.chidoriGather, gameObject);
            if (NetworkServer.active && prey)
            {
                BossVfx.Warn(BossVfx.Shape.Circle, prey.footPosition, Vector3.forward, 8f, 1.5f, BossVfx.blue, 0f, prey.gameObject, 0.6f);
            }
            if (isAuthority && characterMotor)
            {
                characterMotor.Motor.ForceUnground(0.2f);
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            float at = fixedAge - stepAt;
            switch (step)
            {
                case Step.Gather:
                    if (!lockedOn)
                    {
                        // With no prey, this branch fires on the first tick, so the ground lookup
                        // under the prey below never runs with a null prey.
                        if (at >= 0.9f || !prey)
                        {
                            lockedOn = true;
                            locked = prey ? GroundUnder(prey) : BossVfx.Ground(characterBody.footPosition, 2f, 200f);
                            Vector3 away = BossStrike.Flat(begin - locked);
                            // An offset under 0.5 m (0.25 squared) gives no usable direction, so
                            // the offset falls back to the reverse of his facing.
                            away = away.sqrMagnitude > 0.25f ? away.normalized : -Forward;
                            // a couple of metres back off the target, on ground rather than in it
                            landing = BossVfx.Ground(locked + away * (characterBody.radius + 2f), 3f, 10f);
                        }
                    }
                    // until the spot is locked, it follows the ground under the prey
                    Vector3 here = lockedOn ? locked : GroundUnder(prey);
                    // 16 m above the spot
                    over = here + Vector3.up * 16f;
                    // The rise is timed to the 0.9 s lock and measured from the feet position
                    // taken when the dive began.
                    PlaceFeet(Ease(from, over, at / 0.90000004f));
                    Face(here);
                    if (at >= 1.5f)
                    {
                        step = Step.Fall;
                        stepAt = fixedAge;
                        from = characterBody.footPosition;
                        Play("SealChidoriRush", 0.3f, 0.04f);
                        Util.PlaySound(CursedSealSounds.chidoriRush, gameObject);
                    }
                    break;

                case Step.Fall:
                    // a fall accelerates
                    float fall = Mathf.Clamp01(at / 0.3f);
                    // Squaring the clamped progress makes the drop start slow and speed up. At
                    // half the fall time (0.15 s) he has covered only a quarter of the way.
                    PlaceFeet(Vector3.Lerp(from, landing, fall * fall));
                    // Strike switches the step to Recover, so this branch triggers only once per
                    // dive.
                    if (fall >= 1f)
                    {
                        Strike();
                    }
                    break;

                case Step.Recover:
                    // after the first dive, the second one
                    Hold();
                    if (at >= 0.7f && dive < 1)
                    {
                        Next();
                    }
                    break;
            }
        }

        void Strike()
        {
            // Resetting stepAt here makes Recover's 0.7 s wait count from the moment of impact.
            step = Step.Recover;
            stepAt = fixedAge;
            if (dive < 1)
            {
                Play("SealChidoriEnd", 1f, 0.03f);
            }
            else if (isAuthority)
            {
                // after the second dive he rests in the end pose
                outer.SetNextState(new BossRest { duration = 2.4f, pose = "SealChidoriEnd", target = target });
            }
            Util.PlaySound(CursedSealSounds.chidoriBurst, gameObject);
            if (!NetworkServer.active)
            {
                return;
            }
            // The blast and the ground run are centred on the locked spot under the prey, not on
            // the landing point beside it.
            BossStrike.Blast(characterBody, locked, 8f, 5f, 2000f, 600f, BossStrike.Stunning(DamageTypeCombo.Generic), 1f);
            BossStrike.GroundRun.Begin(characterBody, locked, 6f, 4f, 2f, true);
            if (CursedSealContent.chidoriBurstEffect)
            {
                EffectManager.SpawnEffect(CursedSealContent.chidoriBurstEffect, new EffectData { origin = locked + Vector3.up, scale = 8f }, true);
            }
            BossStrike.Shake(locked, 3f, 0.4f, 70f);
        }

        public override void OnExit()
        {
            if (chidori)
            {
                UnityEngine.Object.Destroy(chidori);
            }
            Release(0.2f);
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Death;
        }

        enum Step { Gather, Fall, Recover }

        Step step;
        /// <summary>
        /// Holds fixedAge at the moment the current step began; FixedUpdate subtracts it to get the
        /// time spent within the step.
        /// </summary>
        float stepAt;
        int dive = -1;
        Vector3 begin;
        Vector3 from;
        Vector3 over;
        Vector3 locked;
        Vector3 landing;
        bool lockedOn;
        /// <summary>
        /// Built once on entry. Dead entries are pruned before each dive, which shifts the indices
        /// that Next picks from.
        /// </summary>
        readonly List<CharacterBody> preys = new List<CharacterBody>();
        CharacterBody prey;
        /// <summary>
        /// The instantiated chidori effect, parented to the hand point and destroyed in OnExit.
        /// </summary>
        GameObject chidori;
    }
}
