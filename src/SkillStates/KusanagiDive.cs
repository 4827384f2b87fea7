/*
 * Drives a dive attack through three phases timed by fixedAge: a 0.2 s windup with a small upward
 * drift, a fixed-velocity dive, and a landed recovery. The authority picks the nature and the dive
 * direction on entry and serializes both. Only the authority decides when to land and fires a
 * blast at the feet. Other peers switch to the landing visuals when the replicated motion reaches
 * the ground. The landed flag makes LandVisuals run once on each peer, lowers the interrupt
 * priority and starts the recovery clock.
 */
using EntityStates;
using SasukeShippudenMod.Modules;
using UnityEngine;
using UnityEngine.Networking;
using RoR2;
using RoR2.Audio;
using SasukeShippudenMod.Survivors.SasukeShippuden.Components;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.SkillStates
{
    /// <summary>
    /// A diving Kusanagi slam: a short windup, a steep dive forward, and a
    /// blast where it lands or meets an enemy, fire or lightning by the
    /// blade's nature.
    /// </summary>
    public class KusanagiDive : BaseSkillState
    {
        const float startDuration = 0.2f;
        const float landDuration = 0.45f;
        const float minimumRecover = 0.15f;
        const float contactRadius = 1.8f;

        Vector3 direction;
        bool fire, diving, landed;
        float landAge;

        public override void OnEnter()
        {
            base.OnEnter();
            if (isAuthority)
            {
                fire = SasukeShippudenMod.Survivors.SasukeShippuden.Nature.BladeNature.IsFire(gameObject);
                Vector3 forward = characterDirection ?
                    characterDirection.forward : transform.forward;
                forward.y = 0f;
                // Leans 0.45 forward per unit down: facing (0,0,1) gives about (0, -0.91, 0.41),
                // roughly 24 degrees off vertical, so at 38 units per second the body drops about
                // 34.7 and advances about 15.6 each second.
                direction = (forward.normalized * 0.45f + Vector3.down)
                    .normalized;
                SkillCancel.CancelCombo(gameObject);
            }
            PlayCrossfade("FullBody, Override", "DiveStart",
                "Roll.playbackRate", startDuration, 0.05f);
            Util.PlaySound(fire ? SasukeSounds.natureFire :
                SasukeSounds.bladeCrackle, gameObject);
            StormVoice.Say(gameObject, SasukeVoiceLines.Dive, 1, true);

            // The blade stays lit through the descent.
            SasukeShippudenMod.Survivors.SasukeShippuden.Components.BladeCurrent.Keep(gameObject, 3f);
            SasukeShippudenMod.Survivors.SasukeShippuden.Components.BladeTrail.Emit(gameObject, 3f, false);
            SasukeShippudenMod.Survivors.SasukeShippuden.Components.BladeTrail.Hold(gameObject, 3f);
            SasukeShippudenMod.Survivors.SasukeShippuden.Components.LaunchFlight.Begin(characterBody, true);
            StartAimMode(1f, false);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            if (landed)
            {
                landAge += Time.fixedDeltaTime;
                // The recovery ends on the clock, or after the minimum
                // frames when a cancel is requested.
                if (isAuthority && (landAge >= landDuration ||
                        landAge >= minimumRecover &&
                        SkillCancel.Requested(skillLocator, inputBank, true)))
                    outer.SetNextStateToMain();
                return;
            }

            if (!diving && fixedAge >= startDuration)
            {
                diving = true;
                PlayCrossfade("FullBody, Override", "DiveFall", 0.05f);
            }

            bool grounded = characterMotor && characterMotor.isGrounded;
            if (!isAuthority)
            {
                // Clients land on the replicated ground motion.
                if (diving && grounded)
                    LandVisuals();
                return;
            }
            if (!characterMotor)
                return;
            if (!diving)
            {
                // Windup: hold still while the body rises into the start.
                characterMotor.velocity = Vector3.up * 1.5f;
                return;
            }
            // The velocity is reassigned each fixed step rather than added to.
            characterMotor.velocity = direction * 38f;

            // Land on the ground, on contact with an enemy, or on timeout.
            if (grounded && fixedAge > 0.25f ||
                SasukeShippudenMod.Survivors.SasukeShippuden.Components.Targets.EnemyNear(gameObject,
                    GetTeam(), characterBody.footPosition,
                    contactRadius) ||
                fixedAge > 2.5f)
                Land();
        }

        void Land()
        {
            Vector3 position = characterBody.footPosition;
            // Stops the body where it struck before the blast fires.
            characterMotor.velocity = Vector3.zero;
            // The blast has radius 5 and no falloff, so every enemy inside takes the full 3 ×
            // damageStat; the fire nature adds burning and the fire mark, otherwise the blast gets
            // the current mark.
            var attack = new BlastAttack
            {
                attacker = gameObject,
                inflictor = gameObject,
                teamIndex = GetTeam(),
                attackerFiltering = AttackerFiltering.NeverHitSelf,
                position = position,
                radius = 5f,
                falloffModel = BlastAttack.FalloffModel.None,
                baseDamage = 3f * damageStat,
                baseForce = 800f,
                bonusForce = Vector3.up * 400f,
                crit = RollCrit(),
                damageType = fire ? SasukeDamage.Burning(
                    DamageTypeCombo.GenericPrimary) :
                    DamageTypeCombo.GenericPrimary,
                procCoefficient = 1f
            };
            if (fire) SasukeDamage.MarkFire(attack);
            else SasukeDamage.MarkCurrent(attack);
            attack.Fire();

            // The impact effects are sent to other peers; the lightning branch also plays the hit
            // sound at the spot when that asset exists.
            if (fire)
            {
                if (SasukeAssets.fireBlastEffect)
                    EffectManager.SpawnEffect(SasukeAssets.fireBlastEffect,
                        new EffectData { origin = position, scale = 5f }, true);
            }
            else
            {
                if (SasukeAssets.boltImpactEffect)
                    EffectManager.SpawnEffect(SasukeAssets.boltImpactEffect,
                        new EffectData { origin = position, scale = 5f }, true);
                if (SasukeAssets.bladeLightningHitSound)
                    EffectManager.SimpleSoundEffect(
                        SasukeAssets.bladeLightningHitSound.index, position,
                        true);
            }

            ShakeEmitter.CreateSimpleShakeEmitter(position,
                new Wave { amplitude = 2.5f, frequency = 25f }, 0.3f, 25f,
                true);
            LandVisuals();
        }

        void LandVisuals()
        {
            if (landed)
                return;
            landed = true;
            SasukeShippudenMod.Survivors.SasukeShippuden.Components.BladeTrail.Stop(gameObject);
            PlayCrossfade("FullBody, Override", "DiveLand",
                "Roll.playbackRate", 0.9f, 0.04f);
        }

        public override void OnExit()
        {
            // Leaving before landing crossfades the override layer to BufferEmpty; after a landing
            // the DiveLand clip is left to play.
            if (!landed)
                PlayCrossfade("FullBody, Override", "BufferEmpty",
                    0.15f);

            // The trail fades at once on exit.
            SasukeShippudenMod.Survivors.SasukeShippuden.Components.BladeTrail.Stop(gameObject);
            SasukeShippudenMod.Survivors.SasukeShippuden.Components.BladeTrail.Hold(gameObject, 0.1f);

            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            // Before landing only PrioritySkill or higher can interrupt; once landed, anything
            // can.
            return landed ? InterruptPriority.Any : InterruptPriority.PrioritySkill;
        }

        public override void OnSerialize(NetworkWriter writer)
        {
            base.OnSerialize(writer);
            // Direction and fire are set only on the authority, and serializing them gives other
            // peers the same values, read back in write order.
            writer.Write(direction);
            writer.Write(fire);
        }

        public override void OnDeserialize(NetworkReader reader)
        {
            base.OnDeserialize(reader);
            direction = reader.ReadVector3();
            fire = reader.ReadBoolean();
        }
    }
}
