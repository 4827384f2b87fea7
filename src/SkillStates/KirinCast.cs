using EntityStates;
using RoR2;
using SasukeShippudenMod.Modules;
using SasukeShippudenMod.Survivors.SasukeShippuden.Bonds;
using SasukeShippudenMod.Survivors.SasukeShippuden.Components;
using SasukeShippudenMod.Survivors.SasukeShippuden.Nature;
using UnityEngine;
using UnityEngine.Networking;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.SkillStates
{
    /// <summary>
    /// Secondary: Kirin. The heat built up is spent at once on a lightning storm over the
    /// spot the crosshair is on, raised further by what the bonds find under it.
    /// </summary>
    public class KirinCast : BaseSkillState
    {
        public override void OnEnter()
        {
            base.OnEnter();

            PlayAnimation("Gesture, Override", "KirinCast", "ThrowBomb.playbackRate", 0.9f);
            Util.PlaySound(SasukeSounds.kirinCast, gameObject);
            StormVoice.Say(gameObject, SasukeVoiceLines.Kirin, 1f, true);
            StartAimMode(0.95f);
            BladeNature.Set(gameObject, false);

            // The strike shows up in the sky before the lightning, off the heat known at the cast.
            if (isAuthority)
            {
                int heatAtCast = Heat.Known(characterBody);
                float radiusAtCast = Radius(heatAtCast);
                KirinStrike.Begin(gameObject, GetTeam(),
                    StrikeCenter(radiusAtCast), radiusAtCast, 10f * damageStat, RollCrit(),
                    KirinStorm.StormDuration(Bolts(heatAtCast)));
            }

            if (!NetworkServer.active)
            {
                return;
            }

            // Only the server spends heat. Center and radius are worked out again from what it
            // spent.
            float heat = Heat.Spend(characterBody);
            Vector3 center = StrikeCenter(Radius(heat));
            if (SasukeKizuna.AmaterasuUnder(characterBody, center, Radius(heat)))
            {
                // Enough to lift it past one notch.
                heat += 20f;
            }

            // Radius is taken after the Amaterasu bonus, so that bonus widens the area searched
            // for mist.
            heat += SasukeKizuna.MistUnder(characterBody, center, Radius(heat));
            int bolts = Bolts(heat);
            HeatStats.Count(Mathf.RoundToInt(heat), bolts);
            SasukeSkillUnlocks.SpecialCashed(characterBody, heat);
            float radius = Radius(heat);
            KirinStorm.BeginHeated(characterBody, center,
                KirinStrike.CloudsOver(center, radius).y, radius, bolts,
                2f * damageStat, 0.6f);
            SasukeKizuna.KirinCalled(characterBody, center, bolts);
        }

        /// <summary>
        /// How wide the storm over the struck spot is, by the heat the discharge was
        /// cast at: used for the storm and for what counts as under it.
        /// </summary>
        private static float Radius(float heat)
        {
            // Heat 0 gives 9, heat 30 gives 12, and heat 60 or more is capped at 15.
            return Mathf.Min(15f, 9f + heat * 0.1f);
        }

        /// <summary>Bolts the strike carries: one per two heat.</summary>
        private static int Bolts(float heat)
        {
            // Heat 7 gives 3 bolts; below 2 heat there are none.
            return Mathf.FloorToInt(heat / 2f);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            StartAimMode(0.5f);

            if (isAuthority && fixedAge >= 0.45f)
            {
                outer.SetNextStateToMain();
            }
        }

        private Vector3 StrikeCenter(float radius)
        {
            Vector3 aim = Components.Targets.AimPoint(gameObject, GetAimRay(), 60f);
            // Brought down to the floor when there is floor within reach below the aimed point.
            float ground = radius * 1.1f;
            if (Physics.Raycast(aim + Vector3.up, Vector3.down, out RaycastHit floor,
                    ground + 1f, LayerIndex.world.mask, QueryTriggerInteraction.Ignore))
            {
                aim = floor.point;
            }

            return aim;
        }

        public override EntityStates.InterruptPriority GetMinimumInterruptPriority()
        {
            return EntityStates.InterruptPriority.Skill;
        }
    }
}
