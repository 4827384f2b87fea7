/*
 * Casts a lightning storm sized by accumulated heat. The authority reads the known heat and begins
 * the strike on its side with a preview radius. The server spends the real heat, adds 20 if the
 * Amaterasu check at the center passes, then records stats and starts the storm with a radius and
 * bolt count derived from the final heat. The cast state itself returns to main after 0.45 s.
 */
using EntityStates;
using RoR2;
using SasukeShippudenMod.Modules;
using SasukeShippudenMod.Survivors.SasukeShippuden.Components;
using SasukeShippudenMod.Survivors.SasukeShippuden.Nature;
using UnityEngine;
using UnityEngine.Networking;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.SkillStates
{
    public class KirinCast : BaseSkillState
    {
        //Calls down a lightning storm whose radius and bolt count grow with
        //the heat spent.

        public override void OnEnter()
        {
            base.OnEnter();
            PlayAnimation("Gesture, Override", "KirinCast", "ThrowBomb.playbackRate", 0.9f, 0f);
            Util.PlaySound(SasukeSounds.kirinCast, gameObject);
            StormVoice.Say(gameObject, SasukeVoiceLines.Kirin, 1f, true);
            StartAimMode(0.95f, false);
            BladeNature.Set(gameObject, false);

            //The authority shows the strike area, the server spends the heat
            //and starts the storm.
            if (isAuthority)
            {
                // The authority uses the heat value it knows without spending it, so its radius
                // and bolt count can differ from the server's when the +20 bonus applies.
                int heat = Heat.Known(characterBody);
                float heatRadius = Radius(heat);
                KirinStrike.Begin(gameObject, GetTeam(), StrikeCenter(heatRadius), heatRadius, 10f * damageStat, RollCrit(), KirinStorm.StormDuration(Bolts(heat)));
            }

            if (NetworkServer.active)
            {
                // On a host both blocks run, so the heat read above is followed by the server's
                // spend here.
                float heat = Heat.Spend(characterBody);
                Vector3 center = StrikeCenter(Radius(heat));
                // The center is found with the radius before the bonus, while the storm below uses
                // the radius after the bonus.
                if (Bonds.SasukeKizuna.AmaterasuUnder(characterBody, center, Radius(heat)))
                {
                    heat += 20f;
                }
                int bolts = Bolts(heat);
                HeatStats.Count(Mathf.RoundToInt(heat), bolts);
                float stormRadius = Radius(heat);
                KirinStorm.BeginHeated(characterBody, center, KirinStrike.CloudsOver(center, stormRadius).y, stormRadius, bolts, 2f * damageStat, 0.6f);
                Bonds.SasukeKizuna.KirinCalled(characterBody, center, bolts);
            }
        }

        private static float Radius(float heat)
        {
            // Heat 40 gives 9 + 4 = 13; any heat of 60 or more hits the 15-unit cap.
            return Mathf.Min(15f, 9f + heat * 0.1f);
        }

        //One bolt for every two heat.
        private static int Bolts(float heat)
        {
            // Heat 25 gives 12 bolts; the +20 bonus adds exactly 10 more.
            return Mathf.FloorToInt(heat / 2f);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            StartAimMode(0.5f, false);
            if (isAuthority && fixedAge >= 0.45f)
            {
                outer.SetNextStateToMain();
            }
        }

        //The aim point is dropped onto the ground below it when the ground is
        //near enough.
        private Vector3 StrikeCenter(float radius)
        {
            Vector3 point = Targets.AimPoint(gameObject, GetAimRay(), 60f);
            // For radius 10 the ray starts 1 unit above the aim point and reaches 12 units,
            // finding ground up to 11 units below it; if nothing is hit, the aim point stays where
            // it was.
            float down = radius * 1.1f;
            if (Physics.Raycast(point + Vector3.up, Vector3.down, out RaycastHit hit, down + 1f, LayerIndex.world.mask, QueryTriggerInteraction.Ignore))
            {
                point = hit.point;
            }
            return point;
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Skill;
        }
    }
}
