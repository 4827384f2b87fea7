/*
 * defines the sound names the seal's states play, and the state that carries a body into the form.
 * CursedSealEnter roots the body for enterSpreadDuration and then bursts once: every peer running
 * the state shows the form, the server starts it through FormController, and the authority deals
 * the arrival blast. At enterDuration the authority returns to the main state.
 */
using EntityStates;
using HG;
using RoR2;
using SasukeShippudenMod.Forms;
using SasukeShippudenMod.Modules;
using SasukeShippudenMod.Survivors.SasukeShippuden.Components;
using SasukeShippudenMod.Survivors.SasukeShippuden.SkillStates;
using UnityEngine;
using UnityEngine.Networking;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.CursedSeal
{
    public static class CursedSealSounds
    {
        public const string clawHit = "Play_acrid_m1_hit";
        /// <summary>
        /// computed on every read rather than stored, so each use asks StormVoice.Sfx again; Init
        /// reads burst and chidoriBurst once to build network sounds.
        /// </summary>
        public static string burst { get { return StormVoice.Sfx(SasukeSfx.SealBurst, "Play_voidman_transform"); } }
        public static string transformEnd { get { return StormVoice.Sfx(SasukeSfx.SealEnd, "Play_voidman_transform_return"); } }
        public static string clawSwing { get { return StormVoice.Sfx(SasukeSfx.ClawSwing, "Play_acrid_m1_slash"); } }
        public static string clawBigSwing { get { return StormVoice.Sfx(SasukeSfx.ClawBigSwing, "Play_acrid_m1_bigSlash"); } }
        public static string chidoriGather { get { return StormVoice.Sfx(SasukeSfx.ChidoriGather, "Play_mage_m2_charge"); } }
        public static string chidoriRush { get { return StormVoice.Sfx(SasukeSfx.ChidoriDash, "Play_loader_shift_release"); } }
        public static string chidoriBurst { get { return StormVoice.Sfx(SasukeSfx.ChidoriBlast, "Play_voidman_m2_explode"); } }
        public static string flap { get { return StormVoice.Sfx(SasukeSfx.Flap, "Play_acrid_shift_jump"); } }
        public static string phoenixThrow { get { return StormVoice.Sfx(SasukeSfx.Phoenix, "Play_bandit2_m2_alt_throw"); } }
    }

    // the step into the second state: the curse spreads, and at .25 the form
    // bursts in.
    public class CursedSealEnter : BaseState
    {
        /// <summary>
        /// guards Burst to a single call per entry.
        /// </summary>
        bool burst;

        public override void OnEnter()
        {
            base.OnEnter();

            PlayCrossfade("FullBody, Override", "CurseSpread", "Roll.playbackRate", CursedSealStaticValues.enterSpreadDuration, 0.05f);
            Util.PlaySound(CursedSealSounds.burst, gameObject);
            StormVoice.Say(gameObject, SasukeVoiceLines.Awaken, 1f, true);
            // the 0.75 second invincibility is granted only on the server, and the combo cancel
            // runs only on the owning client.
            if (NetworkServer.active)
                characterBody.AddTimedBuff(RoR2Content.Buffs.HiddenInvincibility, 0.75f);
            if (isAuthority) SkillCancel.CancelCombo(gameObject);
        }

        // rooted for the beat: slowed, with the fall held back.
        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (isAuthority && characterMotor)
            {
                // each tick clears input and halves horizontal speed, so 10 becomes 5 and then
                // 2.5, while downward speed is capped at 3.
                characterMotor.moveDirection = Vector3.zero;
                Vector3 vel = characterMotor.velocity;
                characterMotor.velocity = new Vector3(vel.x * 0.5f, Mathf.Max(vel.y, -3f), vel.z * 0.5f);
            }
            // checked on every peer, not only the authority, so each one shows the form at the
            // same age.
            if (!burst && fixedAge >= CursedSealStaticValues.enterSpreadDuration) Burst();

            if (isAuthority && fixedAge >= CursedSealStaticValues.enterDuration)
                outer.SetNextStateToMain();
        }

        void Burst()
        {
            burst = true;
            FormController.ShowNow(gameObject, true);
            PlayCrossfade("FullBody, Override", "SealBurst", "Roll.playbackRate", 0.56000006f, 0.04f);
            if (NetworkServer.active) FormController.ServerEnter(characterBody);

            if (!isAuthority) return;
            Vector3 at = characterBody.corePosition;
            // the arrival only: a falloff-free hit.
            new BlastAttack
            {
                attacker = gameObject,
                inflictor = gameObject,
                teamIndex = GetTeam(),
                attackerFiltering = AttackerFiltering.NeverHitSelf,
                position = at,
                radius = CursedSealStaticValues.enterRadius,
                falloffModel = BlastAttack.FalloffModel.None,
                baseDamage = CursedSealStaticValues.enterDamageCoefficient * damageStat,
                baseForce = CursedSealStaticValues.enterForce,
                bonusForce = Vector3.up * 500f,
                crit = RollCrit(),
                damageType = DamageTypeCombo.GenericSpecial,
                procCoefficient = 1f
            }.Fire();
            if (CursedSealContent.burstEffect)
                EffectManager.SpawnEffect(CursedSealContent.burstEffect,
                    new EffectData { origin = at, scale = 10f }, true);
            ShakeEmitter.CreateSimpleShakeEmitter(at, new Wave
            {
                amplitude = 3f,
                frequency = 25f,
                cycleOffset = 0f,
            }, 0.4f, 30f, true);
        }

        /// <summary>
        /// before the burst only Death-priority interrupts can end the state; after it any state
        /// may replace it.
        /// </summary>
        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return burst ? InterruptPriority.Any : InterruptPriority.Death;
        }
    }
}
