/*
 * A short wind-up before ChidoriRush. On entry it plays the start animation, lights the chidori
 * effect at the ChidoriPoint child, and starts the crackle and a voice line. It then holds the
 * body nearly still while it faces the aim. Its length shrinks with attack speed. Once that time
 * is up, only the authority moves it on to ChidoriRush. The server also charges SasukeGift on
 * entry.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using RoR2;
using RoR2.Orbs;
using RoR2.Skills;
using R2API;
using SasukeShippudenMod.Content;
using SasukeShippudenMod.Modules;
using SasukeShippudenMod.Modules.Characters;
using SasukeShippudenMod.Survivors.SasukeShippuden.SkillStates;
using SasukeShippudenMod.Survivors.SasukeShippuden.Bonds;
using SasukeShippudenMod.Survivors.SasukeShippuden.Nature;
using SasukeShippudenMod.Survivors.SasukeShippuden.Components;
using SasukeShippudenMod.Survivors.SasukeShippuden.Boss;
using SasukeShippudenMod.Survivors.SasukeShippuden.Items;
using SasukeShippudenMod.Survivors.SasukeShippuden.CursedSeal;
using EntityStates;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.SkillStates
{
    public class ChidoriGather : BaseSkillState, Survivors.SasukeShippuden.Components.IChidoriState
    {
        float duration;
        public override void OnEnter()
        {
            base.OnEnter();
            // At attack speed 1 this is 0.1 s; at 2 it is 0.05 s.
            duration = 0.1f / attackSpeedStat;
            if (isAuthority) SkillCancel.CancelCombo(gameObject);
            BladeNature.Set(gameObject, false);
            // The crossfade lasts at least 0.15 × 1.5 = 0.225 s, so high attack speed can't
            // shorten it further.
            PlayCrossfade("FullBody, Override", "ChidoriStart", "Roll.playbackRate", Mathf.Max(duration, 0.15f) * 1.5f, 0.04f);
            SasukeCast.Get(gameObject).Light(GetModelChildLocator(), SasukeAssets.chidoriPrefab, "ChidoriPoint");
            Util.PlaySound(SasukeSounds.bladeCrackle, gameObject);
            StormVoice.SayInTurn(gameObject, SasukeVoiceLines.Chidori, "chidori", true);
            StartAimMode(duration + 1f, false);
            if (NetworkServer.active)
            {
                Survivors.SasukeShippuden.Bonds.SasukeGift.Charge(characterBody);
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // Tracks the aim direction.
            if (characterDirection) characterDirection.moveVector = GetAimRay().direction;
            // Motion and the state change belong to the peer that drives the body.
            if (!isAuthority) return;
            // Slows horizontal drift and limits the fall while the signs are drawn.
            if (characterMotor)
            {
                Vector3 velocity = characterMotor.velocity;
                // Each tick keeps 80% of horizontal speed and leaves rising speed alone. Falling
                // is capped at 1 unit per second.
                characterMotor.velocity = new Vector3(velocity.x * 0.8f, Mathf.Max(velocity.y, -1f), velocity.z * 0.8f);
            }
            if (fixedAge >= duration)
            {
                outer.SetNextState(new ChidoriRush());
            }
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            // Only PrioritySkill or higher can cut the wind-up.
            return InterruptPriority.PrioritySkill;
        }
    }
}
