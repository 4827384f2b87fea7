/*
 * Drives a lightning body dash that stuns on contact and ends in a blast. On entry, the authority
 * fixes the dash direction from aim, flattened when grounded and aimed down, and builds a stunning
 * overlap attack; the server adds hidden invincibility. Each tick, the authority sets velocity to
 * 54 along the direction, fires the overlap, and calls Burst on the first of these: a boss just
 * ahead, a wall touched, or dashDuration reached. Other copies switch to the burst visuals on time
 * alone. BurstVisuals runs once per copy, clearing lightning, tilt, trail and invincibility, and
 * the authority then counts a short recovery before returning to main.
 */
namespace SasukeShippudenMod.Survivors.SasukeShippuden.SkillStates
{
    using EntityStates;
    using RoR2;
    using RoR2.Audio;
    using SasukeShippudenMod.Survivors.SasukeShippuden.Components;
    using UnityEngine;
    using UnityEngine.Networking;

    /// <summary>Chidori Rush - a lightning-wrapped body dash along the aim: it can be steered upward, stuns anything it touches, and ends
    /// in a blast that is stronger when the dash ends on a boss.</summary>
    public class ChidoriRush : BaseSkillState, IChidoriState
    {
        /// <summary>
        /// The aim's upward component must exceed this for the dash to force the body off the
        /// ground.
        /// </summary>
        private const float liftOff = 0.1f;

        /// <summary>
        /// About five afterimages over the dash.
        /// </summary>
        private const float afterimageInterval = 0.07f;

        private Vector3 direction;
        /// <summary>
        /// Set once by BurstVisuals; it turns FixedUpdate into recovery and opens the state to any
        /// interrupt.
        /// </summary>
        private bool burst;
        /// <summary>
        /// Seconds since the burst, summed from fixedDeltaTime.
        /// </summary>
        private float burstAge;
        private float nextAfterimage;
        /// <summary>
        /// Built only on the authority; null elsewhere.
        /// </summary>
        private OverlapAttack attack;
        private GameObject trail;

        /// <summary>
        /// At 54 units per second, this covers about 20 units of travel.
        /// </summary>
        private float dashDuration => 0.37037036f;

        public override void OnEnter()
        {
            base.OnEnter();
            // Lights the hand only if it is not already lit.
            if (!SasukeCast.Get(this.gameObject).lightning)
            {
                SasukeCast.Get(this.gameObject).Light(this.GetModelChildLocator(), SasukeAssets.chidoriPrefab, "ChidoriPoint");
            }

            if (this.isAuthority)
            {
                this.direction = this.GetAimRay().direction.normalized;
                if (this.isGrounded && this.direction.y < 0f) // nobody wants to plow the floor on purpose
                {
                    this.direction.y = 0f;
                    // If the aim was straight down, flattening leaves nothing to normalize, so the
                    // current facing is used instead.
                    this.direction = this.direction.sqrMagnitude > 0.001f ? this.direction.normalized : (this.characterDirection ? this.characterDirection.forward : this.transform.forward);
                }

                DamageTypeCombo damageType = DamageTypeCombo.GenericUtility;
                damageType.damageType |= DamageType.Stun1s;
                // Three times damage with a 1 s stun on whatever the named hitbox group touches.
                this.attack = new OverlapAttack
                {
                    damageType = damageType,
                    attacker = this.gameObject,
                    inflictor = this.gameObject,
                    teamIndex = this.GetTeam(),
                    damage = 3f * this.damageStat,
                    procCoefficient = 1f,
                    hitEffectPrefab = SasukeAssets.hitSparkEffect,
                    pushAwayForce = 300f,
                    hitBoxGroup = this.FindHitBoxGroup("SealChidoriGroup"),
                    isCrit = this.RollCrit(),
                    impactSound = SasukeAssets.bladeLightningHitSound ? SasukeAssets.bladeLightningHitSound.index : NetworkSoundEventIndex.Invalid
                };
                SasukeDamage.MarkCurrent(this.attack);
                // Only an aim rising above 0.1 lifts the body off the ground.
                if (this.characterMotor && this.direction.y > liftOff)
                {
                    this.characterMotor.Motor.ForceUnground(); // airborne as it leaves the ground
                }

                LaunchFlight.Begin(this.characterBody, true);
            }

            if (NetworkServer.active)
            {
                // Held until BurstVisuals or OnExit removes it on the server.
                this.characterBody.AddBuff(RoR2Content.Buffs.HiddenInvincibility);
            }

            this.PlayCrossfade("FullBody, Override", "ChidoriDash", 0.05f);
            Util.PlaySound(SasukeSounds.chidoriDash, this.gameObject);
            ModelTilt.Set(this.gameObject, ModelTilt.PitchOf(this.direction));
            Transform chest = this.FindModelChild("Chest");
            if (chest && SasukeAssets.dashTrailPrefab)
            {
                this.trail = Object.Instantiate(SasukeAssets.dashTrailPrefab, chest);
                this.trail.transform.localPosition = Vector3.zero;
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            if (this.burst)
            {
                // Recovery: the blast holds a moment, then the state ends on its own, or earlier if a cancel is requested.
                this.burstAge += Time.fixedDeltaTime;
                // Recovery lasts 0.35 s, but a cancel request is honored after 0.12 s.
                if (this.isAuthority && (this.burstAge >= 0.35f || (this.burstAge >= 0.12f && SkillCancel.Requested(this.skillLocator, this.inputBank, true))))
                {
                    this.outer.SetNextStateToMain();
                }

                return;
            }

            if (this.characterDirection)
            {
                Vector3 facing = this.direction;
                facing.y = 0f; // turning toward a steep aim point tilts the lean, not the facing
                if (facing.sqrMagnitude > 0.01f)
                {
                    this.characterDirection.forward = facing.normalized;
                }
            }

            // Runs on every copy, since afterimages are local visuals.
            if (this.fixedAge >= this.nextAfterimage)
            {
                this.nextAfterimage = this.fixedAge + afterimageInterval;
                Afterimage.Spawn(this.gameObject, new Color(0.45f, 0.75f, 1f), new Color(0.05f, 0.1f, 0.2f, 0.35f), 0.3f);
            }

            // Other copies skip the boss and wall checks and follow the timer only.
            if (!this.isAuthority)
            {
                if (this.fixedAge >= this.dashDuration)
                {
                    this.BurstVisuals(); // keep the client in step with the authority's burst
                }

                return;
            }

            if (this.characterMotor)
            {
                // Velocity is set directly every tick and move input is cleared, so input cannot
                // steer the dash.
                this.characterMotor.moveDirection = Vector3.zero;
                this.characterMotor.velocity = this.direction * 54f;
            }

            if (this.attack != null)
            {
                // Fired every tick of the dash.
                this.attack.Fire(null);
            }

            // The boss check comes first, so a boss in front of a wall takes the stronger blast.
            if (this.BossAhead(out Vector3 bossPoint))
            {
                this.Burst(bossPoint, onBoss: true);
            }
            else if (this.TouchesWorld(out Vector3 point))
            {
                this.Burst(point);
            }
            else if (this.fixedAge >= this.dashDuration)
            {
                // On timeout, the blast lands 1 unit ahead of the body core.
                this.Burst(this.characterBody.corePosition + this.direction);
            }
        }

        /// <summary>An enemy boss in the line of the next stretch of flight; allied bosses are not targets.</summary>
        private bool BossAhead(out Vector3 point)
        {
            // Looks one tick of travel ahead: with a 0.02 s step that is 1.08 units.
            Vector3 ahead = this.characterBody.corePosition + (this.direction * (54f * Time.fixedDeltaTime));
            TeamIndex team = this.GetTeam();
            foreach (Collider collider in Physics.OverlapSphere(ahead, 2f, LayerIndex.entityPrecise.mask, QueryTriggerInteraction.Collide))
            {
                HurtBox hurtBox = collider.GetComponent<HurtBox>();
                HealthComponent health = hurtBox ? hurtBox.healthComponent : null;
                // Takes the first living boss or champion the friendly-fire rules allow.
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
            // The sweep covers one tick of travel plus 0.5.
            float span = (54f * Time.fixedDeltaTime) + 0.5f;
            if (Physics.SphereCast(this.characterBody.corePosition, 0.5f, this.direction, out RaycastHit hit, span, LayerIndex.world.mask, QueryTriggerInteraction.Ignore))
            {
                // For a grounded, level or rising dash, a hit with a normal steeper than 0.7
                // upward (slopes under about 45 degrees) counts as floor and is ignored.
                bool onGround = this.characterMotor && this.characterMotor.isGrounded && hit.normal.y > 0.7f && this.direction.y >= -0.05f;
                if (!onGround) // a floor under a grounded dash is not a wall for the dash
                {
                    point = hit.point;
                    return true;
                }
            }

            point = default;
            return false;
        }

        private void Burst(Vector3 position, bool onBoss = false)
        {
            if (this.characterMotor)
            {
                // Cuts speed to a tenth so the body stops at the blast.
                this.characterMotor.velocity *= 0.1f;
            }

            DamageTypeCombo damageType = DamageTypeCombo.GenericUtility;
            damageType.damageType |= DamageType.Stun1s;

            BlastAttack blast = new BlastAttack
            {
                attacker = this.gameObject,
                inflictor = this.gameObject,
                teamIndex = this.GetTeam(),
                attackerFiltering = AttackerFiltering.NeverHitSelf,
                position = position,
                radius = 4f,
                falloffModel = BlastAttack.FalloffModel.None
            };
            // Five times damage when the dash ends on a boss, two times otherwise.
            blast.baseDamage = (onBoss ? 5f : 2f) * this.damageStat;
            blast.baseForce = 600f;
            blast.bonusForce = Vector3.up * 300f;
            blast.crit = this.RollCrit();
            blast.damageType = damageType;
            blast.procCoefficient = 1f;
            SasukeDamage.MarkCurrent(blast);
            blast.Fire();
            if (SasukeAssets.chidoriBurstEffect)
            {
                EffectManager.SpawnEffect(SasukeAssets.chidoriBurstEffect, new EffectData { origin = position, scale = 4f }, transmit: true);
            }

            ShakeEmitter.CreateSimpleShakeEmitter(position, new Wave { amplitude = 2f, frequency = 25f }, duration: 0.25f, radius: 12f, amplitudeTimeDecay: true);
            // Switches this copy into recovery.
            this.BurstVisuals();
        }

        /// <summary>The burst as the clients see it: end animation, trail released, model back to neutral - everywhere.</summary>
        private void BurstVisuals()
        {
            // The guard lets both the authority's Burst and the other copies' timer call this
            // safely.
            if (this.burst)
            {
                return;
            }

            this.burst = true;
            this.PlayCrossfade("FullBody, Override", "ChidoriEnd", "Roll.playbackRate", 0.7f, 0.04f);
            SasukeCast cast = this.GetComponent<SasukeCast>(); // lightning off at the burst
            if (cast)
            {
                cast.Clear();
            }

            ModelTilt.Set(this.gameObject, 0f);
            this.ReleaseTrail();
            if (NetworkServer.active && this.characterBody.HasBuff(RoR2Content.Buffs.HiddenInvincibility))
            {
                this.characterBody.RemoveBuff(RoR2Content.Buffs.HiddenInvincibility);
            }
        }

        /// <summary>The trail finishes its own fade: parented off the body and deleted once its life runs out.</summary>
        private void ReleaseTrail()
        {
            if (!this.trail)
            {
                return;
            }

            // Unparented and no longer emitting, the trail stays where it was left and fades in
            // place.
            this.trail.transform.SetParent(null, worldPositionStays: true);
            TrailRenderer trailRenderer = this.trail.GetComponent<TrailRenderer>();
            if (trailRenderer)
            {
                trailRenderer.emitting = false;
            }

            // Destroyed once its trail time has passed plus 0.1 s, or after 0.5 s if there is no
            // renderer.
            Object.Destroy(this.trail, trailRenderer ? trailRenderer.time + 0.1f : 0.5f);
            // Cleared so a later call returns early.
            this.trail = null;
        }

        public override void OnExit()
        {
            // With no burst, the lightning and the animation still need resetting here.
            if (!this.burst)
            {
                this.PlayCrossfade("FullBody, Override", "BufferEmpty", 0.2f);
                SasukeCast cast = this.GetComponent<SasukeCast>(); // let go if the dash ends without a burst
                if (cast)
                {
                    cast.Clear();
                }
            }

            if (this.characterMotor && this.isAuthority)
            {
                this.characterMotor.moveDirection = Vector3.zero;
            }

            // Covers a dash that ends before BurstVisuals removed the invincibility.
            if (NetworkServer.active && this.characterBody.HasBuff(RoR2Content.Buffs.HiddenInvincibility))
            {
                this.characterBody.RemoveBuff(RoR2Content.Buffs.HiddenInvincibility);
            }

            ModelTilt.Set(this.gameObject, 0f);

            this.ReleaseTrail();
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            // Before the burst only a Death-priority state can cut the dash; afterward any state
            // can.
            return this.burst ? InterruptPriority.Any : InterruptPriority.Death;
        }

        public override void OnSerialize(NetworkWriter writer)
        {
            base.OnSerialize(writer);
            // Only the direction travels; the other copies rebuild everything else themselves.
            writer.Write(this.direction);
        }

        public override void OnDeserialize(NetworkReader reader)
        {
            base.OnDeserialize(reader);
            this.direction = reader.ReadVector3();
        }
    }
}
