/*
 * Runs a straight Chidori dash along a snapshotted aim direction at a fixed speed, hitting
 * everything it passes through, then ends in a blast at the first boss or champion ahead, the
 * first wall hit, or the point reached when the dash time runs out. Only the authority steers,
 * fires attacks and decides when the burst happens; the server adds and removes the invincibility
 * buff; every copy plays the animation, afterimages, trail and tilt. Once `burst` is set, the
 * state switches to a short recovery, and the lower interrupt priority lets other states cut it
 * short.
 */
using EntityStates;
using SasukeShippudenMod.Survivors.SasukeShippuden.Components;
using RoR2;
using RoR2.Audio;
using UnityEngine;
using UnityEngine.Networking;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.SkillStates
{
    public class ChidoriRush : BaseSkillState, IChidoriState
    {
        //Throws you forward along the aim while dealing the Chidori impact
        //damage. Reaching a boss bursts for 5, any other burst for 2.

        const float liftOff = 0.1f;
        /// <summary>
        /// A new afterimage is due every 0.07 s of `fixedAge`, starting on the first tick, so a
        /// full dash leaves about six of them.
        /// </summary>
        const float afterimageInterval = 0.07f;

        /// <summary>
        /// At the fixed speed of 54 used in FixedUpdate, this time covers 54 × 0.37037 ≈ 20 units
        /// when nothing stops the dash earlier.
        /// </summary>
        private float dashDuration => 0.37037036f;

        /// <summary>
        /// Set on the authority in OnEnter and sent through OnSerialize, so other copies tilt and
        /// face the model the same way.
        /// </summary>
        private Vector3 direction;
        /// <summary>
        /// Set only by BurstVisuals and never cleared. It switches FixedUpdate to the recovery
        /// branch, OnExit to its post-burst cleanup, and the interrupt priority to Any.
        /// </summary>
        private bool burst;
        private float burstAge;
        private float nextAfterimage;
        private RoR2.OverlapAttack attack;
        private GameObject trail;

        public override void OnEnter()
        {
            base.OnEnter();

            // The Chidori effect is lit here only when the cast component reports it is not
            // already lit.
            if (!SasukeCast.Get(gameObject).lightning)
            {
                SasukeCast.Get(gameObject).Light(GetModelChildLocator(), SasukeAssets.chidoriPrefab, "ChidoriPoint");
            }

            if (isAuthority)
            {
                //Aim is snapshotted, the dash does not steer.
                direction = GetAimRay().direction.normalized;

                //On the ground the throw stays level so it reaches past an
                //enemy instead of diving into their feet.
                if (base.isGrounded && direction.y < 0f)
                {
                    // If the aim pointed almost straight down, flattening leaves a near-zero
                    // vector, so the facing direction is used instead of normalizing it.
                    direction.y = 0f;
                    direction = direction.sqrMagnitude > 0.001f
                        ? direction.normalized
                        : (characterDirection ? characterDirection.forward : transform.forward);
                }

                // The dash hits and the burst both stun for one second on top of the generic
                // utility damage type.
                DamageTypeCombo type = DamageTypeCombo.GenericUtility;
                type.damageType |= DamageType.Stun1s;

                attack = new OverlapAttack
                {
                    damageType = type,
                    attacker = gameObject,
                    inflictor = gameObject,
                    teamIndex = base.GetTeam(),
                    damage = 3f * damageStat,
                    procCoefficient = 1f,
                    hitEffectPrefab = SasukeAssets.hitSparkEffect,
                    pushAwayForce = 300f,
                    hitBoxGroup = FindHitBoxGroup("SealChidoriGroup"),
                    isCrit = RollCrit(),
                    impactSound = SasukeAssets.bladeLightningHitSound
                        ? SasukeAssets.bladeLightningHitSound.index
                        : NetworkSoundEventIndex.Invalid
                };
                SasukeDamage.MarkCurrent(attack);

                //Aimed upward, the motor lets go of the ground.
                if (characterMotor && direction.y > 0.1f)
                {
                    characterMotor.Motor.ForceUnground(0.1f);
                }

                LaunchFlight.Begin(characterBody, true);
            }

            if (NetworkServer.active)
            {
                // The buff is removed at the burst or in OnExit, whichever comes first; both
                // places check for it before removing.
                characterBody.AddBuff(RoR2Content.Buffs.HiddenInvincibility);
            }

            PlayCrossfade("FullBody, Override", "ChidoriDash", 0.05f);
            Util.PlaySound(SasukeSounds.chidoriDash, gameObject);
            // On non-authority copies `direction` comes only from OnDeserialize, so the tilt
            // depends on that data having arrived.
            ModelTilt.Set(gameObject, ModelTilt.PitchOf(direction));

            Transform chest = FindModelChild("Chest");
            if (chest && SasukeAssets.dashTrailPrefab)
            {
                // The trail is parented to the chest so it follows the body during the dash;
                // ReleaseTrail detaches it later.
                trail = Object.Instantiate(SasukeAssets.dashTrailPrefab, chest);
                trail.transform.localPosition = Vector3.zero;
            }
        }
        public override void FixedUpdate()
        {
            base.FixedUpdate();

            if (burst)
            {
                // Every copy counts recovery time, but only the authority acts on it. Recovery
                // ends at 0.35 s, or from 0.12 s if a skill cancel is requested; a request at 0.05
                // s is ignored.
                burstAge += Time.fixedDeltaTime;
                //After the burst the recovery ends on its own or can be
                //cancelled after a short moment.
                if (isAuthority)
                {
                    if (burstAge >= 0.35f || (burstAge >= 0.12f && SkillCancel.Requested(skillLocator, inputBank, true)))
                    {
                        outer.SetNextStateToMain();
                    }
                }
                return;
            }

            //The model faces the dash direction.
            if (characterDirection)
            {
                Vector3 face = direction;
                face.y = 0f;
                if (face.sqrMagnitude > 0.01f)
                {
                    characterDirection.forward = face.normalized;
                }
            }

            //Thin after images marking the flight path.
            if (fixedAge >= nextAfterimage)
            {
                nextAfterimage = fixedAge + afterimageInterval;
                Afterimage.Spawn(gameObject, new Color(0.45f, 0.75f, 1f), new Color(0.05f, 0.1f, 0.2f, 0.35f), 0.3f);
            }

            // Remote copies never run the burst checks. They only switch to the burst visuals on
            // the timeout, so an early authority burst reaches them only through the state change.
            if (!isAuthority)
            {
                //Bursts at the end of the dash even with no authority.
                if (fixedAge >= dashDuration)
                {
                    BurstVisuals();
                }
                return;
            }

            //The dash travels at a fixed speed along the aim direction.
            if (characterMotor)
            {
                // Velocity is overwritten every tick and move input is cleared, so gravity and
                // steering have no effect during the dash.
                characterMotor.moveDirection = Vector3.zero;
                characterMotor.velocity = direction * 54f;
            }

            // The same OverlapAttack instance is fired every tick, so a target caught across
            // several ticks is hit once.
            attack?.Fire();

            // The checks run in priority order: a boss ahead gives the 5× burst, then a wall gives
            // the 2× burst, then the timeout bursts one unit ahead of the body's core.
            if (BossAhead(out Vector3 point))
            {
                Burst(point, true);
            }
            else if (TouchesWorld(out point))
            {
                Burst(point);
            }
            else if (fixedAge >= dashDuration)
            {
                Burst(characterBody.corePosition + direction);
            }
        }

        //Bosses and champions only.
        private bool BossAhead(out Vector3 point)
        {
            // The probe sphere is placed one tick of travel ahead. For example, with a 0.02 s step
            // it sits 1.08 units ahead with a 2-unit radius, so the boss is caught before the body
            // passes it.
            Vector3 ahead = characterBody.corePosition + direction * (54f * Time.fixedDeltaTime);
            TeamIndex team = GetTeam();
            foreach (Collider hit in Physics.OverlapSphere(ahead, 2.0f, LayerIndex.entityPrecise.mask, QueryTriggerInteraction.Collide))
            {
                HurtBox hurtBox = hit.GetComponent<HurtBox>();
                HealthComponent health = hurtBox ? hurtBox.healthComponent : null;
                // Dead targets, bodies that are neither boss nor champion, and hits friendly fire
                // would block are skipped, and the loop moves on to the next collider.
                if (health && health.alive && health.body && (health.body.isBoss || health.body.isChampion) && FriendlyFireManager.ShouldDirectHitProceed(health, team))
                {
                    point = health.body.corePosition;
                    return true;
                }
            }
            point = default;
            return false;
        }

        private bool TouchesWorld(out Vector3 point)
        {
            // The cast covers one tick of travel plus 0.5. A hit is ignored while grounded on a
            // surface with normal y above 0.7 (a floor or gentle slope) when the dash is not aimed
            // more than slightly downward, so running along the ground does not burst at once.
            float reach = 54f * Time.fixedDeltaTime + 0.5f;
            //Sphere cast, a wall edge must not slip between the body and the
            //ray. Ground-like surfaces and triggers are ignored.
            if (Physics.SphereCast(characterBody.corePosition, 0.5f, direction, out RaycastHit hit, reach, LayerIndex.world.mask, QueryTriggerInteraction.Ignore)
                && !(characterMotor && characterMotor.isGrounded && hit.normal.y > 0.7f && direction.y >= -0.05f))
            {
                point = hit.point;
                return true;
            }
            point = default;
            return false;
        }

        private void Burst(Vector3 position, bool onBoss = false)
        {
            if (characterMotor)
            {
                // Only 10% of the dash velocity is kept, so 54 drops to 5.4 and the body stops
                // almost in place at the blast.
                characterMotor.velocity *= liftOff;
            }

            DamageTypeCombo type = DamageTypeCombo.GenericUtility;
            type.damageType |= DamageType.Stun1s;
            // The blast uses a 4-unit radius with no falloff, so every target inside takes the
            // full 5× or 2× damage and is pushed outward and upward.
            BlastAttack blast = new BlastAttack
            {
                attacker = gameObject,
                inflictor = gameObject,
                teamIndex = GetTeam(),
                attackerFiltering = AttackerFiltering.NeverHitSelf,
                position = position,
                radius = 4f,
                baseDamage = (onBoss ? 5f : 2f) * damageStat,
                baseForce = 600f,
                bonusForce = Vector3.up * 300f,
                crit = RollCrit(),
                damageType = type,
                falloffModel = BlastAttack.FalloffModel.None,
                procCoefficient = 1f
            };
            SasukeDamage.MarkCurrent(blast);
            blast.Fire();

            if (SasukeAssets.chidoriBurstEffect)
            {
                EffectManager.SpawnEffect(SasukeAssets.chidoriBurstEffect, new EffectData
                {
                    origin = position,
                    scale = 4f
                }, true);
            }

            ShakeEmitter.CreateSimpleShakeEmitter(position, new Wave { amplitude = 2f, frequency = 25f, cycleOffset = 0f }, 0.25f, 12f, true);

            BurstVisuals();
        }

        private void BurstVisuals()
        {
            // The guard makes the burst work run once, whether it is reached through Burst on the
            // authority or the timeout on a remote copy.
            if (burst)
            {
                return;
            }
            burst = true;

            //The fist comes back once the dash ends, at a speed that keeps
            //the clip inside the skill time.
            PlayCrossfade("FullBody, Override", "ChidoriEnd", "Roll.playbackRate", 0.7f, 0.04f);
            // Clearing the cast here puts out the Chidori lit in OnEnter once the burst has
            // happened.
            SasukeCast sealing = GetComponent<SasukeCast>();
            if (sealing)
            {
                sealing.Clear();
            }
            ModelTilt.Set(gameObject, 0f);
            ReleaseTrail();
            if (NetworkServer.active && characterBody.HasBuff(RoR2Content.Buffs.HiddenInvincibility))
            {
                characterBody.RemoveBuff(RoR2Content.Buffs.HiddenInvincibility);
            }
        }

        private void ReleaseTrail()
        {
            if (!trail)
            {
                return;
            }
            // The trail is detached in world space and stops emitting, so the streak already drawn
            // stays where it is while the body moves on.
            trail.transform.SetParent(null, true);
            TrailRenderer renderer = trail.GetComponent<TrailRenderer>();
            if (renderer)
            {
                renderer.emitting = false;
            }
            //The trail lingers as the fist comes back.
            Object.Destroy(trail, renderer ? renderer.time + liftOff : 0.5f);
            trail = null;
        }

        public override void OnExit()
        {
            // Without a burst, the end pose and cast clear in BurstVisuals never ran, so OnExit
            // does that work itself.
            if (!burst)
            {
                //Left before the burst, the pose and the cast are cleared.
                PlayCrossfade("FullBody, Override", "BufferEmpty", 0.2f);
                SasukeCast sealing = GetComponent<SasukeCast>();
                if (sealing)
                {
                    sealing.Clear();
                }
            }

            if (characterMotor && isAuthority)
            {
                characterMotor.moveDirection = Vector3.zero;
            }

            if (NetworkServer.active && characterBody.HasBuff(RoR2Content.Buffs.HiddenInvincibility))
            {
                characterBody.RemoveBuff(RoR2Content.Buffs.HiddenInvincibility);
            }
            ModelTilt.Set(gameObject, 0f);
            ReleaseTrail();
            base.OnExit();
        }

        //The fist comes back once the dash ends and can be cancelled from there.
        public override InterruptPriority GetMinimumInterruptPriority()
        {
            // Death priority before the burst means only a death-level interrupt can stop the dash
            // midway.
            return burst ? InterruptPriority.Any : InterruptPriority.Death;
        }

        public override void OnSerialize(NetworkWriter writer)
        {
            base.OnSerialize(writer);
            // Only the aim direction is sent; remote copies rebuild everything else locally.
            writer.Write(direction);
        }

        public override void OnDeserialize(NetworkReader reader)
        {
            base.OnDeserialize(reader);
            direction = reader.ReadVector3();
        }
    }
}
