/*
 * Plays a bond-combo part in which the character reappears beside the target, forms seals,
 * breathes a great fireball and turns its landing into a burning vortex that ends in a launching
 * burst. FixedUpdate drives every step by comparing fixedAge with the timeline keys in combo:
 * katon starts the seals, breath fires the projectile, ignite starts the whirl and burst ends it.
 * Between ignite and burst the whirling flag gates both the spiral of flame effects and the damage
 * ticks, and Burst clears it. The projectile and all blasts are issued only on the authority,
 * while effects and sounds play on every client.
 */
using KizunaMod;
using RoR2;
using RoR2.Projectile;
using SasukeShippudenMod.Modules;
using SasukeShippudenMod.Survivors.SasukeShippuden.Components;
using UnityEngine;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Bonds
{
	public class WindAndFireSasuke : KizunaPart
	{
		/// <summary>
		/// Time the seal pose holds before the breath animation takes over; it is also the length
		/// of the breath screen shake.
		/// </summary>
		const float sealsLead = 0.2f;
		/// <summary>
		/// Fraction of the breath clip meant to play between the end of the seals and the breath
		/// key.
		/// </summary>
		const float fireShare = 0.25f;
		const float flameInterval = 0.09f;
		const int flameSteps = 10;
		/// <summary>
		/// Flames climb in ten rungs and turn 55 degrees apiece, so one climb sweeps 550 degrees
		/// around the vortex.
		/// </summary>
		const float flameTurn = 55f;
		const float launchForce = 2500f;

		/// <summary>
		/// Guards the breath animation and voice line so they start once.
		/// </summary>
		bool breathing;
		/// <summary>
		/// Set by Ignite and cleared by Burst; flames and burn ticks only run while it is true.
		/// </summary>
		bool whirling;
		float nextFlame;
		int flames;
		/// <summary>
		/// Burn ticks already fired; its incremented value is the index handed to Burn.
		/// </summary>
		int fireDone;

		/// <summary>
		/// Vortex centre: the target point raised by vortexHeight, used as the fireball's aim and
		/// the centre of each burn.
		/// </summary>
		Vector3 Heart => target + Vector3.up * combo["vortexHeight"];

		public override void OnEnter()
		{
			base.OnEnter();

			// Without combo data the part does nothing; FixedUpdate returns early for the same
			// reason.
			if (combo == null)
				return;

			Afterimage.Spawn(
				gameObject, new Color(0.45f, 0.75f, 1f), new Color(0.05f, 0.10f, 0.20f, 0.35f), 0.45f
				);

			Vector3 arrived = Appear(Frame(
				combo["standSide"], -combo["standDistance"], 0f
				));

			if (SasukeAssets.chidoriBurstEffect)
			{
				EffectManager.SpawnEffect(
					SasukeAssets.chidoriBurstEffect,
					new EffectData
					{
						origin = arrived + Vector3.up,
						scale = 0.7f
					},
					false
					);
			}

			Util.PlaySound(SasukeSounds.chidoriDash, gameObject);
		}

		public override void FixedUpdate()
		{
			base.FixedUpdate();

			if (combo == null)
				return;

			Hold();
			Face(forward);

			if (Passed("katon"))
				PlayCrossfade("FullBody, Override", "KatonSeals", "Roll.playbackRate", sealsLead, 0.06f);

			// The breath is sealed and exhaled from the mouth: the seals hold
			// until they read fast, then the long release carries the flame out
			if (!breathing && fixedAge >= combo["katon"] + sealsLead)
			{
				breathing = true;
				// The clip is stretched so its first quarter fills the time left before breath,
				// e.g. katon 0.3 and breath 0.8 give (0.8 - 0.3 - 0.2) / 0.25 = 1.2 s.
				PlayCrossfade(
					"FullBody, Override", "KatonFireball", "Roll.playbackRate",
					(combo["breath"] - combo["katon"] - sealsLead) / fireShare, 0.05f
					);
				StormVoice.Say(gameObject, SasukeVoiceLines.Katon, 1f, true);
			}

			if (Passed("breath"))
				Breathe();

			// The great fireball lands and the vortex ignites around it
			if (Passed("ignite"))
				Ignite();

			// While it burns the cloak whirls on the spot making the wall of fire
			if (whirling && fixedAge < combo["burst"] && fixedAge >= nextFlame)
				Flame();

			// The vortex burns continuously until it bursts, damage spread over the drawn time
			int ticks = Mathf.Max(1, Mathf.RoundToInt(combo["fireTicks"]));
			// Example: ignite 1.0, burst 2.0 and 5 ticks give a step of 0.2, so ticks fall at
			// 1.16, 1.36, 1.56, 1.76 and 1.96, all before the burst.
			float step = (combo["burst"] - combo["ignite"]) / ticks;
			// A loop rather than an if, so a long frame fires every tick it skipped past.
			while (whirling && fireDone < ticks && fixedAge >= combo["ignite"] + step * (fireDone + 0.8f))
				Burn(++fireDone);

			if (Passed("burst"))
				Burst();
		}

		void Breathe()
		{
			Util.PlaySound(SasukeSounds.fireBreath, gameObject);

			if (SasukeAssets.mouthFireEffect)
				EffectManager.SimpleMuzzleFlash(SasukeAssets.mouthFireEffect, gameObject, "MouthPoint", false);

			ShakeEmitter.CreateSimpleShakeEmitter(
				characterBody.corePosition,
				new Wave { amplitude = 1.2f, frequency = 20f },
				sealsLead, 12f, true
				);

			// The exhaled fireball flies from the mouth to the vortex centre, where it lands
			if (!isAuthority || !SasukeAssets.greatFireballProjectile)
				return;

			Transform mouth = FindModelChild("MouthPoint");
			// Falls back to a point just above the body core when the model has no mouth child.
			Vector3 mouthPoint = mouth ? mouth.position : characterBody.corePosition + Vector3.up * 0.6f;

			ProjectileManager.instance.FireProjectile(new FireProjectileInfo
			{
				projectilePrefab = SasukeAssets.greatFireballProjectile,
				position = mouthPoint,
				rotation = Util.QuaternionSafeLookRotation(Heart - mouthPoint),
				owner = gameObject,
				damage = combo["fireDamage"] * damageStat,
				force = 0f,
				crit = RollCrit(),
				speedOverride = Vector3.Distance(mouthPoint, Heart) / Mathf.Max(0.1f, combo["ignite"] - combo["breath"])
			});
		}

		void Ignite()
		{
			whirling = true;
			// Lets the first flame spawn on the same frame the vortex ignites.
			nextFlame = fixedAge;

			if (SasukeAssets.fireBlastEffect)
			{
				EffectManager.SpawnEffect(
					SasukeAssets.fireBlastEffect,
					new EffectData
					{
						origin = Heart,
						scale = combo["vortexRadius"] * 0.45f
					},
					false
					);
			}

			if (SasukeAssets.groundFireEffect)
			{
				EffectManager.SpawnEffect(
					SasukeAssets.groundFireEffect,
					new EffectData
					{
						origin = target,
						scale = combo["vortexRadius"] * 0.8f
					},
					false
					);
			}

			Util.PlaySound(SasukeSounds.fireBlast, gameObject);
			Util.PlaySound(SasukeSounds.groundFire, gameObject);

			ShakeEmitter.CreateSimpleShakeEmitter(
				target, new Wave { amplitude = 2f, frequency = 14f },
				combo["burst"] - combo["ignite"], combo.radius * 3f, true
				);
		}

		// One tall flame of the whirling wall, winding up the cylinder as it turns
		void Flame()
		{
			nextFlame = fixedAge + flameInterval;

			// r runs from 0.05 to 0.95, e.g. the fourth flame (flames = 3) has r = 0.35 and sits
			// at 165 degrees from forward.
			float r = (flames % flameSteps + 0.5f) / 10f;
			Vector3 angle = Quaternion.AngleAxis(flameTurn * flames, Vector3.up) * forward;

			// Low flames start at 32% of the vortex radius and later ones move toward 1.2 m while
			// rising to r times whirlHeight.
			Vector3 point = target
				+ angle * Mathf.Lerp(combo["vortexRadius"] * 0.32f, 1.2f, r)
				+ Vector3.up * (combo["whirlHeight"] * r);

			flames++;

			if (SasukeAssets.fireBlastEffect)
			{
				EffectManager.SpawnEffect(
					SasukeAssets.fireBlastEffect,
					new EffectData
					{
						origin = point,
						scale = Mathf.Lerp(combo["vortexRadius"] * 0.34f, 1.8f, r)
					},
					false
					);
			}

			// Limits the blast sound to every fourth flame.
			if (flames % 4 == 0)
				Util.PlaySound(SasukeSounds.fireBlast, gameObject);
		}

		void Burn(int index)
		{
			// Burns are dealt only by the authority so each tick hits once.
			if (!isAuthority)
				return;

			BlastAttack burn = FinalBlast(SasukeDamage.Burning(DamageTypeCombo.GenericSecondary));
			burn.position = Heart;
			burn.radius = combo["vortexRadius"];
			burn.baseDamage = damageStat * combo["fireDamage"];
			burn.baseForce = 0f;
			burn.procCoefficient = 0.5f;

			SasukeDamage.MarkFire(burn);
			burn.Fire();
		}

		void Burst()
		{
			whirling = false;

			if (isAuthority)
			{
				DamageTypeCombo burstDamage = SasukeDamage.Burning(DamageTypeCombo.GenericSecondary);
				// Adds a one-second stun to the burning damage of the closing blast.
				burstDamage.damageType |= DamageType.Stun1s;

				BlastAttack burst = FinalBlast(burstDamage);
				burst.baseForce = 1200f;
				burst.bonusForce = Vector3.up * launchForce;

				SasukeDamage.MarkFire(burst);
				burst.Fire();
			}

			// The fire winds up into a dragon's coil the instant it is spread wide
			if (SasukeAssets.fireBlastEffect)
			{
				EffectManager.SpawnEffect(
					SasukeAssets.fireBlastEffect,
					new EffectData
					{
						origin = Heart + Vector3.up,
						scale = combo.radius * 0.55f
					},
					false
					);

				EffectManager.SpawnEffect(
					SasukeAssets.fireBlastEffect,
					new EffectData
					{
						origin = Heart + Vector3.up * combo["whirlHeight"] * 0.5f,
						scale = combo.radius * 0.35f
					},
					false
					);
			}

			if (SasukeAssets.groundFireEffect)
			{
				EffectManager.SpawnEffect(
					SasukeAssets.groundFireEffect,
					new EffectData
					{
						origin = target,
						scale = combo.radius * 0.6f
					},
					false
					);
			}

			Util.PlaySound(SasukeSounds.fireBlast, gameObject);
			Util.PlaySound(SasukeSounds.dragonRoar, gameObject);
		}

		public override void OnExit()
		{
			// Returns the full-body layer to its empty state before the base exit runs.
			PlayCrossfade("FullBody, Override", "BufferEmpty", 0.3f);

			base.OnExit();
		}
	}
}
