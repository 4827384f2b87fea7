using RoR2;
using SasukeShippudenMod.Modules.BaseStates;
using SasukeShippudenMod.Survivors.SasukeShippuden.Components;
using SasukeShippudenMod.Survivors.SasukeShippuden.Nature;
using UnityEngine;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.SkillStates
{
    /// <summary>
    /// Times are fractions of duration. The three window arrays must match in length, and window 0
    /// is the base attack.
    /// </summary>
    public abstract class MultiBlow : BaseMeleeAttack
    {
        //A melee blow with several hit windows. The first window is the base
        //attack, each further window fires its own overlap attack on the same
        //hitbox group.

        protected float[] windowStarts = new float[0];
        protected float[] windowEnds = new float[0];
        protected float[] windowDamage = new float[0];

        protected bool dark;
        protected bool fire;
        protected bool current = true;
        protected bool slashes = true;
        //Per window: false skips its slash, true also allows the slanted
        //slice when no slash could be spawned.
        protected System.Nullable<bool>[] windowCuts;

        protected void Natured(RoR2.DamageTypeCombo type)
        {
            fire = BladeNature.IsFire(gameObject);
            // Fire and current never both hold after Natured.
            current = !fire;
            damageType = fire ? SasukeDamage.Burning(type) : type;
        }

        RoR2.OverlapAttack[] extra;
        bool[] entered;
        bool[] fired;

        //Time the slash became due, the arc starts back there.
        float[] slashSince;
        int[] slashTries;

        //Minimum gap between two Kirin refunds.
        const float refundWindowGap = 0.08f;
        /// <summary>
        /// Starts at negative infinity so the first hit always refunds.
        /// </summary>
        float refundedAt = float.NegativeInfinity;

        public override void OnEnter()
        {
            // Window 0 settings have to be in place before base.OnEnter reads them.
            if (windowStarts.Length > 0)
            {
                attackStartPercentTime = windowStarts[0];
                attackEndPercentTime = windowEnds[0];
                damageCoefficient = windowDamage[0];
            }
            base.OnEnter();

            int extras = Mathf.Max(0, windowStarts.Length - 1);
            extra = new RoR2.OverlapAttack[extras];
            entered = new bool[extras];
            fired = new bool[extras];
            if (isAuthority)
            {
                for (int i = 0; i < extras; i++)
                {
                    RoR2.OverlapAttack attack = new RoR2.OverlapAttack
                    {
                        damageType = damageType,
                        attacker = gameObject,
                        inflictor = gameObject,
                        teamIndex = GetTeam(),
                        damage = windowDamage[i + 1] * damageStat,
                        procCoefficient = procCoefficient,
                        hitEffectPrefab = hitEffectPrefab,
                        forceVector = bonusForce,
                        pushAwayForce = pushForce,
                        hitBoxGroup = FindHitBoxGroup(hitboxGroupName),
                        isCrit = RollCrit(),
                        impactSound = impactSound
                    };
                    Mark(attack);
                    extra[i] = attack;
                }
            }

            slashSince = new float[windowStarts.Length];
            slashTries = new int[windowStarts.Length];

            //The blade trail lasts past the last window.
            float end = windowEnds.Length > 0 ? System.Linq.Enumerable.Max(windowEnds) : attackEndPercentTime;
            // The trail covers the latest window end plus 0.08 of the blow, and 0.1 seconds more.
            BladeTrail.Emit(gameObject, duration * (end + 0.08f) + 0.1f, dark);

            if (!dark)
            {
                BladeCurrent.Keep(gameObject, duration + 0.8f);
                BladeTrail.Hold(gameObject, duration + 0.12f + 0.1f);
                Sheathe.BlowStarted(gameObject);
            }
        }

        protected override void ModifyOverlapAttack(RoR2.OverlapAttack attack)
        {
            base.ModifyOverlapAttack(attack);
            Mark(attack);
        }

        private void Mark(RoR2.OverlapAttack attack)
        {
            //Fire deals its part on its own, current substitutes for it.
            if (current)
            {
                SasukeDamage.MarkCurrent(attack);
            }
            if (fire)
            {
                SasukeDamage.MarkFire(attack);
            }
        }

        protected override void PlaySwingEffect()
        {
            if (swingEffectPrefab)
            {
                base.PlaySwingEffect();
            }
        }

        protected override void OnHitEnemyAuthority()
        {
            base.OnHitEnemyAuthority();
            // Hits closer together than 0.08 seconds give one refund between them.
            if (!current || dark || stopwatch - refundedAt < refundWindowGap)
            {
                return;
            }
            refundedAt = stopwatch;
            //Hits shorten the Kirin recharge.
            GenericSkill kirin = skillLocator ? skillLocator.special : null;
            if (kirin && kirin.skillDef == SasukeShippudenSurvivor.kirinSkill && kirin.stock < kirin.maxStock)
            {
                // Refunds only while Kirin is short of stock and still the equipped skill.
                kirin.RunRecharge(0.15f);
            }
        }

        private void Slashes()
        {
            if (!slashes || dark || slashSince == null)
            {
                return;
            }

            for (int i = 0; i < windowStarts.Length; i++)
            {
                bool? cut = windowCuts != null && i < windowCuts.Length ? windowCuts[i] : null;
                if (cut == false)
                {
                    continue;
                }
                float start = duration * windowStarts[i];
                float end = duration * windowEnds[i];

                if (stopwatch >= start && slashTries[i] < 2)
                {
                    // Zero means the slash is not yet due.
                    if (slashSince[i] <= 0f)
                    {
                        //Sub-frame catchup, so a slash already due is fully
                        //out on arrival instead of one frame late every time.
                        slashSince[i] = Time.time - (stopwatch - start) - 0.03f;
                    }

                    //Past the middle of its window the slash is tried, at the
                    //window's end it gets its last try.
                    bool closing = stopwatch >= end;
                    if (closing || stopwatch >= (start + end) / 2f)
                    {
                        // Tries is 1 after the first try at the middle and 2 once spent, so each
                        // window spawns at most twice.
                        slashTries[i] = closing ? 2 : 1;
                        Vector3 forward = characterDirection ? characterDirection.forward : transform.forward;
                        if (SlashArc.Spawn(gameObject, characterBody.corePosition, forward, slashSince[i], fire))
                        {
                            //Spent, no retry.
                            slashTries[i] = 2;
                        }
                        else if (closing && cut == true)
                        {
                            //Nothing spawned, a slanted slice closes the
                            //window instead.
                            SlashArc.SpawnSlanted(characterBody.corePosition, forward, fire, i);
                        }
                    }
                }
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            //Slashes and extra windows wait out the hit pause.
            if (!inHitPause)
            {
                Slashes();
            }
            if (extra == null || inHitPause)
            {
                return;
            }

            for (int i = 0; i < extra.Length; i++)
            {
                // Extra window i uses the timings at i+1, since entry 0 belongs to the base
                // attack.
                if (stopwatch < duration * windowStarts[i + 1])
                {
                    continue;
                }

                if (!entered[i])
                {
                    entered[i] = true;
                    Util.PlayAttackSpeedSound(swingSoundString, gameObject, attackSpeedStat);
                    PlaySwingEffect();
                }

                // A window that is passed in a single step still fires once.
                if (extra[i] != null && (stopwatch <= duration * windowEnds[i + 1] || !fired[i]))
                {
                    fired[i] = true;
                    if (extra[i].Fire())
                    {
                        OnHitEnemyAuthority();
                    }
                }
            }
        }

        public override void OnExit()
        {
            //Slashes already due still come out when the blow is cut short.
            if (slashes && !dark && slashSince != null && characterBody)
            {
                Vector3 forward = characterDirection ? characterDirection.forward : transform.forward;
                for (int i = 0; i < windowStarts.Length; i++)
                {
                    // Unlike in Slashes, a null entry is skipped here, and only windows already
                    // due and not yet spent are tried.
                    if ((windowCuts == null || i >= windowCuts.Length || windowCuts[i] == true) && slashTries[i] < 2 && slashSince[i] > 0f)
                    {
                        slashTries[i] = 2;
                        if (!SlashArc.Spawn(gameObject, characterBody.corePosition, forward, slashSince[i], fire)
                            && windowCuts != null)
                        {
                            SlashArc.SpawnSlanted(characterBody.corePosition, forward, fire, i);
                        }
                    }
                }
            }
            BladeTrail.Stop(gameObject);
            if (!dark)
            {
                //The trail dies down shortly after the blow.
                BladeTrail.Hold(gameObject, 0.2f);
                Sheathe.BlowEnded(gameObject);
            }
            base.OnExit();
        }
    }
}
