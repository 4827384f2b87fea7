/*
 * a summon attack that holds the boss still. At 0.45 s it plays the gather animation and sound and
 * calls Call exactly once; at 1.55 s the authority returns to the main state. Call runs only on
 * the server. It reads the arena's center, radius and river depth, falling back to the boss
 * position, 20 and 60 when there is no arena. It picks a heading from the center toward the
 * target, then hands the same values to BossVfx.Snake for the visuals and to DaijaRun.Begin for
 * the hits.
 */
using EntityStates;
using KizunaMod;
using RoR2;
using SasukeShippudenMod.Modules;
using UnityEngine;
using UnityEngine.Networking;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Boss
{
    // the snake sweeps once around the rim of the arena, then bites straight across it.
    // the hits themselves are timed by DaijaRun.
    public class BossDaija : BossState
    {
        /// <summary>
        /// makes the summon fire once, even though the age check stays true on later ticks.
        /// </summary>
        private bool called;

        public override void OnEnter()
        {
            base.OnEnter();
            Play("KatonSeals", 0.5f, 0.05f, "BufferEmpty");
            StormVoice.Say(base.gameObject, SasukeVoiceLines.Grunt, 1f, true);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            Hold();
            if (!called && base.fixedAge >= 0.45f)
            {
                called = true;
                Play("ChidoriGather", 1.1f, 0.08f, "KatonCharge");
                Util.PlaySound(SasukeSounds.summonManda, base.gameObject);
                Call();
            }
            if (base.isAuthority && base.fixedAge >= 1.55f)
            {
                outer.SetNextStateToMain();
            }
        }

        private void Call()
        {
            if (!NetworkServer.active)
            {
                return;
            }
            KizunaArena current = KizunaArena.current;
            Vector3 center = (((object)current != null) ? current.center : base.characterBody.footPosition);
            float radius = (((object)current != null) ? current.radius : 20f);
            // depth is the center's height above the river, never less than 30.
            float depth = (((object)current != null) ? Mathf.Max(30f, center.y - current.riverY) : 60f);
            CharacterBody target = base.TargetBody;
            Vector3 heading = (target ? BossStrike.Flat(target.footPosition - center) : Forward);
            // a target closer than 1 unit to the center on the flat gives no usable direction, so
            // facing is used before normalising.
            if (heading.sqrMagnitude < 1f)
            {
                heading = Forward;
            }
            heading.Normalize();
            BossVfx.Snake(center, radius, depth, heading);
            DaijaRun.Begin(base.characterBody, center, radius, heading);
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
