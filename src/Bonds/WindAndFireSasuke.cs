/*
 * Runs a timed fire combo in which this character makes seals, breathes a great fireball into a
 * point above the target, and a rising flame whirl there burns in ticks before ending in one
 * launching blast. FixedUpdate compares fixedAge with named times in combo. The breathing flag
 * starts the fireball animation once. The whirling flag, set by Ignite and cleared by Burst, gates
 * both the flame visuals and the burn ticks. Effects run on every instance, while the projectile
 * and each BlastAttack are fired only where isAuthority holds.
 */
using EntityStates;
using KizunaMod;
using RoR2;
using RoR2.Projectile;
using SasukeShippudenMod.Modules;
using SasukeShippudenMod.Survivors.SasukeShippuden.Components;
using UnityEngine;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Bonds
{
    //Wind and Fire.
    public class WindAndFireSasuke : KizunaPart
    {
        /// <summary>
        /// Makes the fireball animation and voice line start only once.
        /// </summary>
        private bool breathing;
        /// <summary>
        /// True from Ignite until Burst; Flame and Burn run only while it holds.
        /// </summary>
        private bool whirling;
        private float nextFlame;
        /// <summary>
        /// Total flames spawned; drives both the spiral angle and the height cycle in Flame.
        /// </summary>
        private int flames;
        private int fireDone;

        /// <summary>
        /// Seconds the seals animation is given before the fireball animation takes over.
        /// </summary>
        private const float sealsLead = 0.2f;
        /// <summary>
        /// Fraction of the fireball animation that elapses before the breath time.
        /// </summary>
        private const float fireShare = 0.25f;
        private const float flameInterval = 0.09f;
        private const int flameSteps = 10;
        private const float flameTurn = 55f;
        private const float launchForce = 2500f;

        /// <summary>
        /// Centre of the whirl, vortexHeight above the target; the fireball aims here and every
        /// burn tick is centred here.
        /// </summary>
        private Vector3 Heart { get { return target + Vector3.up * combo["vortexHeight"]; } }

        public override void OnEnter()
        {
            base.OnEnter();
            if (combo == null) return;

            Afterimage.Spawn(gameObject, new Color(0.45f, 0.75f, 1f), new Color(0.05f, 0.1f, 0.2f, 0.35f), 0.45f);
            Vector3 side = Appear(Frame(combo["standSide"], -combo["standDistance"]));
            if (SasukeAssets.chidoriBurstEffect)
                EffectManager.SpawnEffect(SasukeAssets.chidoriBurstEffect, new EffectData { origin = side + Vector3.up, scale = 0.7f }, false);
            Util.PlaySound(SasukeSounds.chidoriDash, gameObject);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (combo == null) return;

            Hold();
            // Faces the stored forward, not the target.
            Face(forward);

            if (Passed("katon")) PlayCrossfade("FullBody, Override", "KatonSeals", "Roll.playbackRate", sealsLead, 0.06f);
            // Fires once, sealsLead after katon. The clip length puts the breath time at fireShare
            // of it: katon 0.5 and breath 1.0 give (1.0 - 0.5 - 0.2) / 0.25 = 1.2 seconds, of
            // which the first 0.3 run before Breathe.
            if (!breathing && fixedAge >= combo["katon"] + sealsLead)
            {
                breathing = true;
                PlayCrossfade("FullBody, Override", "KatonFireball", "Roll.playbackRate", (combo["breath"] - combo["katon"] - sealsLead) / fireShare, 0.05f);
                StormVoice.Say(gameObject, SasukeVoiceLines.Katon, 1f, true);
            }
            if (Passed("breath")) Breathe();
            if (Passed("ignite")) Ignite();

            //The whirl keeps growing while it turns.
            if (whirling && fixedAge < combo["burst"] && fixedAge >= nextFlame) Flame();

            // Burn ticks split ignite-to-burst evenly and land 80% through each slot: ignite 2,
            // burst 4 and fireTicks 5 give a gap of 0.4 and ticks at 2.32, 2.72, 3.12, 3.52 and
            // 3.92. The loop runs before Burst in the same tick, so a tick due then still lands.
            int fireTicks = Mathf.Max(1, Mathf.RoundToInt(combo["fireTicks"]));
            float gap = (combo["burst"] - combo["ignite"]) / fireTicks;
            while (whirling && fireDone < fireTicks && fixedAge >= combo["ignite"] + gap * (fireDone + 0.8f)) Burn(++fireDone);

            if (Passed("burst")) Burst();
        }

        //The great fireball flies into the heart of the whirl, arriving as it ignites.
        private void Breathe()
        {
            Util.PlaySound(SasukeSounds.fireBreath, gameObject);
            if (SasukeAssets.mouthFireEffect)
                EffectManager.SimpleMuzzleFlash(SasukeAssets.mouthFireEffect, gameObject, "MouthPoint", false);
            ShakeEmitter.CreateSimpleShakeEmitter(characterBody.corePosition, new Wave { amplitude = 1.2f, frequency = 20f, cycleOffset = 0f }, 0.2f, 12f, true);

            // The projectile is spawned only by the authority and only when the prefab is loaded.
            if (!isAuthority || !SasukeAssets.greatFireballProjectile) return;
            Transform mouth = FindModelChild("MouthPoint");
            // Falls back to 0.6 units above the body core when the model has no MouthPoint.
            Vector3 from = mouth ? mouth.position : characterBody.corePosition + Vector3.up * 0.6f;
            // speedOverride is distance over the breath-to-ignite gap (floored at 0.1 seconds), so
            // the fireball reaches Heart as Ignite fires: 15 units over 0.5 seconds gives 30 units
            // per second.
            ProjectileManager.instance.FireProjectile(new FireProjectileInfo
            {
                projectilePrefab = SasukeAssets.greatFireballProjectile,
                position = from,
                rotation = Util.QuaternionSafeLookRotation(Heart - from),
                owner = gameObject,
                damage = combo["fireDamage"] * damageStat,
                force = 0f,
                crit = RollCrit(),
                speedOverride = Vector3.Distance(from, Heart) / Mathf.Max(0.1f, combo["ignite"] - combo["breath"])
            });
        }

        private void Ignite()
        {
            whirling = true;
            // Setting nextFlame to now lets the first Flame run in this same FixedUpdate, since
            // Flame is checked right after Ignite.
            nextFlame = fixedAge;
            if (SasukeAssets.fireBlastEffect)
                EffectManager.SpawnEffect(SasukeAssets.fireBlastEffect, new EffectData { origin = Heart, scale = combo["vortexRadius"] * 0.45f }, false);
            if (SasukeAssets.groundFireEffect)
                EffectManager.SpawnEffect(SasukeAssets.groundFireEffect, new EffectData { origin = target, scale = combo["vortexRadius"] * 0.8f }, false);
            Util.PlaySound(SasukeSounds.fireBlast, gameObject);
            Util.PlaySound(SasukeSounds.groundFire, gameObject);
            // The shake lasts the whole ignite-to-burst window.
            ShakeEmitter.CreateSimpleShakeEmitter(target, new Wave { amplitude = 2f, frequency = 14f, cycleOffset = 0f }, combo["burst"] - combo["ignite"], combo.radius * 3f, true);
        }

        //A burst of flame every fraction of a second, spiralling up the column.
        private void Flame()
        {
            nextFlame = fixedAge + flameInterval;
            // Height cycles through 0.05, 0.15 and so on to 0.95 every ten flames, while the angle
            // keeps turning 55 degrees per flame: flame 3 sits at height 0.35 and 165 degrees.
            float height = (flames % flameSteps + 0.5f) / flameSteps;
            Vector3 dir = Quaternion.AngleAxis(flameTurn * flames, Vector3.up) * forward;
            // The radius narrows from 32% of vortexRadius at the bottom toward 1.2 units at the
            // top, so the spiral tapers as it climbs toward whirlHeight.
            Vector3 at = target + dir * Mathf.Lerp(combo["vortexRadius"] * 0.32f, 1.2f, height) + Vector3.up * (combo["whirlHeight"] * height);
            flames++;
            if (SasukeAssets.fireBlastEffect)
                EffectManager.SpawnEffect(SasukeAssets.fireBlastEffect, new EffectData { origin = at, scale = Mathf.Lerp(combo["vortexRadius"] * 0.34f, 1.8f, height) }, false);
            // Counted after the increment, so the sound plays on the 4th, 8th, 12th flame and so
            // on.
            if (flames % 4 == 0) Util.PlaySound(SasukeSounds.fireBlast, gameObject);
        }

        //One strike of the column.
        private void Burn(int index)
        {
            if (!isAuthority) return;
            // Each tick reuses fireDamage, the fireball's multiplier, over the whole vortexRadius
            // around Heart with no force.
            BlastAttack blast = FinalBlast(SasukeDamage.Burning(DamageTypeCombo.GenericSecondary));
            blast.position = Heart;
            blast.radius = combo["vortexRadius"];
            blast.baseDamage = damageStat * combo["fireDamage"];
            blast.baseForce = 0f;
            blast.procCoefficient = 0.5f;
            SasukeDamage.MarkFire(blast);
            blast.Fire();
        }

        private void Burst()
        {
            //The whirl ends in one launching blast.
            whirling = false;
            if (isAuthority)
            {
                BlastAttack blast = FinalBlast(SasukeDamage.Burning(DamageTypeCombo.GenericSecondary) | DamageType.Stun1s);
                blast.baseForce = 1200f;
                // The upward bonusForce, on top of the 1200 base force, is what launches those
                // hit.
                blast.bonusForce = Vector3.up * launchForce;
                SasukeDamage.MarkFire(blast);
                blast.Fire();
            }
            if (SasukeAssets.fireBlastEffect)
            {
                EffectManager.SpawnEffect(SasukeAssets.fireBlastEffect, new EffectData { origin = Heart + Vector3.up, scale = combo.radius * 0.55f }, false);
                EffectManager.SpawnEffect(SasukeAssets.fireBlastEffect, new EffectData { origin = Heart + Vector3.up * combo["whirlHeight"] * 0.5f, scale = combo.radius * 0.35f }, false);
            }
            if (SasukeAssets.groundFireEffect)
                EffectManager.SpawnEffect(SasukeAssets.groundFireEffect, new EffectData { origin = target, scale = combo.radius * 0.6f }, false);
            Util.PlaySound(SasukeSounds.fireBlast, gameObject);
            Util.PlaySound(SasukeSounds.dragonRoar, gameObject);
        }

        public override void OnExit()
        {
            // Only the full-body layer this state animated is reset.
            PlayCrossfade("FullBody, Override", "BufferEmpty", 0.3f);
            base.OnExit();
        }
    }
}
