/*
 * A three-blow sword combo for the boss that ends by switching to BossChidoriBlade. Next moves to
 * the next blow, resets that blow's timer, turns toward the target and starts its animation. On
 * every tick FixedUpdate stops horizontal movement and lunges forward during the window before the
 * hit. It calls Strike once when the hit time passes, and calls Next again when the blow's
 * duration ends. Damage is applied only on the server; the state change happens only on the
 * authority.
 */
using EntityStates;
using RoR2;
using SasukeShippudenMod.Modules;
using SasukeShippudenMod.Survivors.SasukeShippuden.Components;
using UnityEngine;
using UnityEngine.Networking;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Boss
{
    public class BossCombo : BossState
    {
        private static readonly string[] states = { "Kusanagi1", "Kusanagi2", "Kusanagi4" };

        /// <summary>
        /// Starts at -1 so that the Next call in OnEnter makes it 0. It indexes states and the
        /// combo arrays of SasukeBossValues, so each of those arrays needs at least states.Length
        /// entries.
        /// </summary>
        private int blow = -1;
        private float blowStart;
        private float duration;
        private float hitAt;
        private bool struck;
        private bool paced;

        public override void OnEnter()
        {
            base.OnEnter();
            Next();
        }

        private void Next()
        {
            blow++;
            blowStart = fixedAge;
            struck = false;
            CharacterBody body = TargetBody;
            // The opening blow may turn up to 180 degrees toward the target; follow-up blows turn
            // at most 30, so they mostly keep their heading.
            if (body) Turn(body.footPosition, blow == 0 ? 180f : 30f);
            if (blow == 0)
            {
                // The first blow hits at a fixed 0.65 s, so the clip is stretched until its hit
                // fraction falls there. With comboHits[0] = 0.5 and comboDurations[0] = 1, the
                // clip is played over 1.3 s and the blow ends at 0.65 + 0.5 = 1.15 s.
                hitAt = 0.65f;
                duration = hitAt + SasukeBossValues.comboDurations[0] * (1f - SasukeBossValues.comboHits[0]);
                Play(states[0], hitAt / SasukeBossValues.comboHits[0], 0.12f, "BufferEmpty");
            }
            else
            {
                // Later blows take both their duration and their hit time from the configured
                // values.
                duration = SasukeBossValues.comboDurations[blow];
                hitAt = duration * SasukeBossValues.comboHits[blow];
                Play(states[blow], duration, 0.06f, "BufferEmpty");
                Util.PlaySound(SasukeSounds.kusanagiSwing, gameObject);
            }
            StormVoice.Say(gameObject, SasukeVoiceLines.Grunt, 0.4f, false);
            BladeCurrent.Keep(gameObject, duration + 0.3f);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            float age = fixedAge - blowStart;
            // After the first blow's hit, the clip rate is reset once so the rest of the clip
            // plays at the rate for comboDurations[0].
            if (blow == 0 && !paced && age >= hitAt)
            {
                paced = true;
                Pace(states[0], SasukeBossValues.comboDurations[0]);
                Util.PlaySound(SasukeSounds.kusanagiSwing, gameObject);
            }
            // The lunge window length comes from the configured values even for blow 0, whose
            // hitAt is fixed.
            float run = SasukeBossValues.comboDurations[blow] * SasukeBossValues.comboHits[blow];
            if (isAuthority && characterMotor)
            {
                characterMotor.moveDirection = Vector3.zero;
                characterMotor.velocity = new Vector3(0f, Mathf.Min(0f, characterMotor.velocity.y), 0f);
                // Spreads comboLunge[blow] evenly over the run seconds before the hit, adding
                // comboLunge / run units per second of root motion.
                if (age >= hitAt - run && age < hitAt)
                    characterMotor.rootMotion += Forward * (SasukeBossValues.comboLunge[blow] / run * Time.fixedDeltaTime);
            }
            // struck is reset in Next, so each blow strikes exactly once.
            if (!struck && age >= hitAt) { struck = true; Strike(); }
            if (age >= duration)
            {
                // The target is passed on to the follow-up state after the last blow.
                if (blow < states.Length - 1) Next();
                else if (isAuthority) outer.SetNextState(new BossChidoriBlade { target = target });
            }
        }

        private void Strike()
        {
            if (!NetworkServer.active) return;
            // The sector starts 1.5 units behind the body, so enemies pressed against the boss
            // still fall inside it.
            Vector3 apex = characterBody.corePosition - Forward * 1.5f;
            Vector3 forward = Forward;
            if (BossStrike.Hit(characterBody,
                body => BossStrike.InSector(apex, forward, 8.5f, 75f, body, 6f),
                SasukeBossValues.comboDamages[blow],
                body => forward * 600f,
                RoR2.DamageTypeCombo.GenericPrimary, 1f, null, SasukeAssets.hitSparkEffect) > 0)
            {
                EffectManager.SimpleSoundEffect(SasukeAssets.kusanagiHitSound.index, characterBody.corePosition, true);
            }
        }

        public override void OnExit()
        {
            Release(0.15f);
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.PrioritySkill;
        }
    }
}
