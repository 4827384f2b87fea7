/*
 * Runs on the server each fixed step to choose whom the boss fights and what his body state
 * machine does next. Depending on the target, that is a leap or flight toward it, a sidestep after
 * heavy damage, a timed pattern, or a close basic attack. Damage reported through Hurted feeds
 * both target choice and the sidestep check, and Unleash and the static forced field let other
 * code bring the next pattern forward. Per-pattern cooldowns, the last pattern and the phase read
 * from the rival component persist between steps, and a phase change clears the cooldowns.
 */
using System.Collections.Generic;
using EntityStates;
using KizunaMod;
using RoR2;
using RoR2.CharacterAI;
using UnityEngine;
using UnityEngine.Networking;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Boss
{
    // Picks whom the boss fights and which pattern he plays next, and hands
    // the chosen state to his body state machine.
    public class SasukeBossBrain : MonoBehaviour
    {
        // Each of these actions may only repeat on its own timer.
        public enum Pattern
        {
            None, Gokakyu, Hosenka, Nagashi, Charge, Daija, Dive, Spears, SkyFire, Grab, River, Kirin, Katon, Gust
        }

        /// <summary>
        /// Static, so one value is shared by every brain. When not None it is served on the next
        /// step that reaches the pattern check, skipping the timer and the phase 1 sidestep, and it
        /// is reset to None there.
        /// </summary>
        internal static Pattern forced;

        /// <summary>
        /// One damage report: when it landed, the body it is credited to and how much. Reports
        /// older than 10 seconds are dropped.
        /// </summary>
        struct Hurt { public float at; public CharacterBody who; public float amount; }
        /// <summary>
        /// Fixed time at which each pattern may be chosen again; a pattern with no entry counts as
        /// ready. Cleared on a phase change.
        /// </summary>
        readonly Dictionary<Pattern, float> ready = new Dictionary<Pattern, float>();
        readonly List<Hurt> hurts = new List<Hurt>();

        CharacterBody body;
        EntityStateMachine machine;
        KizunaRivalBoss rival;

        /// <summary>
        /// The pattern begun most recently; Choose drops it from the candidates when any other is
        /// available.
        /// </summary>
        Pattern last;
        float nextPattern;
        /// <summary>
        /// Set by Begin. The next step that finds the machine back in its main state takes this to
        /// mean the pattern has ended, and starts the wait for the next one.
        /// </summary>
        bool patternRunning;
        bool basicRunning;
        float nextBasic;
        float nextPhoenix;
        float nextLeap;
        float nextStep;
        /// <summary>
        /// -1 while the phase 1 leap condition does not hold, otherwise the time it started
        /// holding.
        /// </summary>
        float apartSince = -1;
        /// <summary>
        /// walkingAt, nearest and nearestAt are the progress record Stuck keeps for the current
        /// target.
        /// </summary>
        CharacterBody walkingAt;
        float nearest, nearestAt;

        int lastPhase = 1;
        CharacterBody airborne;
        float airSince;
        /// <summary>
        /// How many Kirin patterns phase 2 has used; Choose's two health thresholds allow at most
        /// two.
        /// </summary>
        int kirins;
        /// <summary>
        /// Alternates the phase 2 close attacks: even values give claws, odd give seal strikes.
        /// </summary>
        int basicStep;

        // Every path that sets a body's state must use this.
        void Do(EntityState state)
        {
            // Clearing this makes Stuck start a fresh measurement after any action, so distance
            // closed before a leap or attack is not counted against the boss afterwards.
            walkingAt = null;
            machine.SetInterruptState(state, InterruptPriority.Skill);
        }

        /// <summary>
        /// The result of the latest Pick; can be null when no foe exists.
        /// </summary>
        public CharacterBody Target => target;
        CharacterBody target;
        /// <summary>
        /// When the target last changed; a new target is kept for at least 4 seconds.
        /// </summary>
        float pickedAt;

        void Awake()
        {
            body = GetComponent<CharacterBody>();
            rival = GetComponent<KizunaRivalBoss>();
        }

        void Start()
        {
            // If the machine is not found here, FixedUpdate keeps looking it up.
            machine = EntityStateMachine.FindByCustomName(gameObject, "Body");
            // The first pattern comes 3.3 + 8 to 11, so 11.3 to 14.3, seconds after Start.
            nextPattern = Time.fixedTime + 1.1f + 0.8f + 1.4f + Random.Range(8f, 11f);
        }

        internal void Hurted(CharacterBody attacker, float amount)
        {
            // A null attacker or non-positive damage is ignored.
            if (!attacker || amount <= 0) return;

            CharacterMaster master = attacker.master;
            // Damage from a minion is credited to its owner's body when the owner has one, so a
            // player's allies count toward that player.
            CharacterMaster owner = master && master.minionOwnership ? master.minionOwnership.ownerMaster : null;
            CharacterBody who = owner && owner.GetBody() ? owner.GetBody() : attacker;

            hurts.Add(new Hurt { at = Time.fixedTime, who = who, amount = amount });
        }

        /// <summary>
        /// Falls back to the monster team when the body has no team component.
        /// </summary>
        TeamIndex Team => body.teamComponent ? body.teamComponent.teamIndex : TeamIndex.Monster;

        void FixedUpdate()
        {
            if (!NetworkServer.active || !body || !body.healthComponent || !body.healthComponent.alive)
                return;
            if (!machine)
                machine = EntityStateMachine.FindByCustomName(gameObject, "Body");

            float now = Time.fixedTime;

            // Pruned before the early returns below, so the list stays short while a state runs
            // and destroyed bodies are dropped.
            hurts.RemoveAll(h => now - h.at > 10 || !h.who);

            // Nothing is decided while the rival is changing, another state runs or is pending,
            // the boss is immune, or every BaseAI is off. Because of this, the code below runs
            // only once the machine is back in its main state.
            if (!machine || rival && rival.changing || !machine.IsInMainState() || machine.HasPendingState()
                || body.HasBuff(RoR2.RoR2Content.Buffs.Immune) || !AiOn())
                return;

            int phase = rival ? rival.phase : 1;

            // A new phase clears all cooldowns, waits 7 to 10 seconds before its first pattern and
            // 5 seconds before a phoenix.
            if (phase != lastPhase)
            {
                lastPhase = phase;
                ready.Clear();
                nextPattern = now + Random.Range(7f, 10f);
                nextPhoenix = now + 5;
            }

            if (patternRunning)
            {
                patternRunning = false;
                // A cursed boss waits only half a second to a second between patterns.
                nextPattern = now + (SasukeBossMechanics.Cursed(body) ? Random.Range(.5f, 1f)
                    : phase == 1 ? Random.Range(8f, 11f) : Random.Range(7f, 10f));
                nextBasic = Mathf.Max(nextBasic, now + 1.5f); // a free claw never lands in a pattern's backswing
            }
            if (basicRunning)
            {
                basicRunning = false;
                nextBasic = Mathf.Max(nextBasic, now + (phase == 1 ? 1.6f : 1.4f));
            }

            KizunaArena arena = KizunaArena.current;
            // Aim keeps the BaseAI's enemy in step with the chosen target.
            target = Pick(now);
            Aim(target);
            if (!target)
                return;

            Vector3 there;
            // there is the target's feet, or the ground under it while it has been airborne for up
            // to 3 seconds. ground is false after that, or when no ground lies within 200 m below.
            bool ground = Footing(target, now, out there);
            float reach = BossStrike.Flat(there - body.footPosition).magnitude;
            // Same level means the feet are within 6 m vertically.
            bool level = Mathf.Abs(there.y - body.footPosition.y) <= 6;

            if (phase == 1)
            {
                // A grounded target on another level, far off, or out of reach
                // for a while is one he leaps after.
                if (!(ground && (!level || reach > 30 || Stuck(now, reach))))
                    apartSince = -1;
                else if (apartSince < 0)
                    apartSince = now;
                else if (now - apartSince >= 1.2f && now >= nextLeap)
                {
                    // Resetting means the next leap needs another full 1.2 seconds apart, and
                    // nextLeap keeps leaps at least 4 seconds apart. Example: a grounded target 35
                    // m away on the same level starts the count on one step and draws a leap 1.2
                    // seconds later.
                    apartSince = -1;
                    nextLeap = now + 4;
                    Log.Info("the rival leaps after " + target.GetDisplayName() + " (" + (level ? "far" : "another level") + ", " + reach.ToString("0") + " m)");
                    Do(new BossLeap { destination = there, target = target.gameObject });
                    return;
                }
            }
            if (phase == 2 && ground && now >= nextLeap)
            {
                // Phase 2 measures in three dimensions to a point 1.5 m above the target's
                // footing, and flies only when that point is more than 60 m off.
                Vector3 bird = there + Vector3.up * 1.5f;
                if ((bird - body.footPosition).magnitude > 60)
                {
                    nextLeap = now + 4;
                    // The destination is 6.5 m back from the target toward the boss's side, flat.
                    // When he is within 1 m of the target horizontally, world forward is used
                    // instead.
                    Vector3 away = BossStrike.Flat(body.footPosition - there);
                    away = away.sqrMagnitude > 1 ? away.normalized : Vector3.forward;
                    Log.Info("the rival flies after " + target.GetDisplayName() + " (" + (bird - body.footPosition).magnitude.ToString("0") + " m)");
                    Do(new BossFlyTo { destination = bird + away * 6.5f, target = target.gameObject });
                    return;
                }
            }

            // Phase 1 only: when at least 4% of his full health was lost in the last 1.5 seconds
            // and a foe is within 14 m plus both radii, he sidesteps, at most once every 6
            // seconds.
            if (phase == 1 && forced == Pattern.None && now >= nextStep && Pressed(now) && AnyNear(14))
            {
                nextStep = now + 6;
                Do(new BossSidestep { target = target.gameObject });
                return;
            }

            if (forced != Pattern.None || now >= nextPattern)
            {
                // When Choose returns None, nextPattern stays in the past, so Choose is tried
                // again every step while basic attacks continue below.
                Pattern choice = forced != Pattern.None ? forced : Choose(phase, now, reach, level, arena);
                forced = Pattern.None;
                if (choice != Pattern.None)
                {
                    Begin(choice, now);
                    return;
                }
            }

            if (now < nextBasic)
                return;

            if (phase == 1)
            {
                // The phase 1 combo needs the same level and a flat distance under 9 m plus the
                // target's radius; otherwise the step ends and the AI keeps moving him.
                if (level && reach < 9 + target.radius)
                {
                    basicRunning = true;
                    Do(new BossCombo { target = target.gameObject });
                }
                return;
            }

            // Phase 2 measures core to core in three dimensions and adds both radii.
            Vector3 toTarget = (target.corePosition - body.corePosition);
            if (toTarget.magnitude < 9 + target.radius + body.radius)
            {
                basicRunning = true;
                Do((basicStep++ % 2 != 0) ? new BossSealStrikes { target = target.gameObject } : new BossClaws { target = target.gameObject });
                return;
            }

            // Beyond 16 m flat he throws a phoenix, at most every 5 seconds. It counts as a basic
            // attack, so it is followed by the same basic wait.
            if (now >= nextPhoenix && reach > 16)
            {
                nextPhoenix = now + 5;
                basicRunning = true;
                Do(new BossPhoenix { target = target.gameObject });
            }
        }

        // Where the target stands, or the ground under it while it has been
        // in the air for no more than three seconds.
        bool Footing(CharacterBody of, float now, out Vector3 ground)
        {
            ground = of.footPosition;
            CharacterMotor motor = of.characterMotor;
            if (motor && motor.isGrounded)
            {
                // Being grounded resets the airborne record.
                airborne = null;
                return true;
            }

            // The air timer restarts only when a different body is airborne, so a target still in
            // the air keeps its start time across steps.
            if (airborne != of)
            {
                airborne = of;
                airSince = now;
            }
            if (now - airSince > 3)
                return false;

            // The ray starts 0.5 m above the feet and hits only world geometry, ignoring triggers.
            if (!Physics.Raycast(of.footPosition + Vector3.up * .5f, Vector3.down, out RaycastHit below, 200,
                LayerIndex.world.mask, QueryTriggerInteraction.Ignore))
                return false;

            ground = below.point;
            return true;
        }

        // Walking at the same target without getting closer is keeping still.
        bool Stuck(float now, float distance)
        {
            // The record restarts on a new target or when the distance beats the closest so far by
            // more than 2 m. Example: nearest 20 m, now 19 m: no reset, and after 3 more seconds
            // at 19 m he counts as stuck.
            if (walkingAt != target || distance < nearest - 2)
            {
                walkingAt = target;
                nearest = distance;
                nearestAt = now;
                return false;
            }
            // Within 12 m he is never counted as stuck.
            return distance > 12 && now - nearestAt > 3;
        }

        bool AiOn()
        {
            CharacterMaster master = body.master;
            if (!master)
                return false;
            // True when at least one BaseAI on the master is enabled.
            foreach (BaseAI ai in master.GetComponents<BaseAI>())
                if (ai.enabled)
                    return true;
            return false;
        }

        // Whoever did the most damage lately, else the nearest player, else
        // the nearest foe. A fresh or still hurting target is kept.
        CharacterBody Pick(float now)
        {
            TeamIndex team = Team;
            Dictionary<CharacterBody, float> dealt = new Dictionary<CharacterBody, float>();
            // Sums the last 10 seconds of damage per foe; bodies no longer hostile are skipped.
            foreach (Hurt hurt in hurts)
            {
                if (BossStrike.Foe(hurt.who, team))
                {
                    dealt.TryGetValue(hurt.who, out float sum);
                    dealt[hurt.who] = sum + hurt.amount;
                }
            }

            CharacterBody best = null;
            float most = 0;
            foreach (KeyValuePair<CharacterBody, float> pair in dealt)
            {
                // Strictly greater, so on a tie the first foe summed stays best.
                if (pair.Value > most)
                {
                    most = pair.Value;
                    best = pair.Key;
                }
            }
            if (!best)
                best = Nearest(true) ?? Nearest(false);

            // A current target that is still a foe is kept when it was picked under 4 seconds ago
            // or dealt at least 60% of the top sum. Example: top 100, current 70: since 70 ≥ 60,
            // no switch.
            if (target && best != target && BossStrike.Foe(target, team))
            {
                dealt.TryGetValue(target, out float current);
                if (now - pickedAt < 4 || current >= most * .6f)
                    return target;
            }
            // pickedAt moves only on a real switch, so keeping a target does not extend its 4
            // seconds.
            if (best != target)
                pickedAt = now;
            return best;
        }

        CharacterBody Nearest(bool players)
        {
            TeamIndex team = Team;
            CharacterBody nearestBody = null;
            float best = float.PositiveInfinity;
            foreach (CharacterBody other in CharacterBody.readOnlyInstancesList)
            {
                if (!BossStrike.Foe(other, team) || players && !other.isPlayerControlled)
                    continue;
                // Squared distances compare the same as real ones.
                float distance = (other.corePosition - body.corePosition).sqrMagnitude;
                if (distance < best)
                {
                    best = distance;
                    nearestBody = other;
                }
            }
            return nearestBody;
        }

        void Aim(CharacterBody at)
        {
            CharacterMaster master = body.master;
            if (!master || !at)
                return;
            foreach (BaseAI ai in master.GetComponents<BaseAI>())
            {
                // The enemy is overwritten only when it differs, but attention is refilled every
                // step so the AI does not drop the target.
                if (ai.currentEnemy.gameObject != at.gameObject)
                {
                    ai.currentEnemy.gameObject = at.gameObject;
                    ai.currentEnemy.bestHurtBox = at.mainHurtBox;
                }
                ai.enemyAttention = ai.enemyAttentionDuration;
            }
        }

        void Begin(Pattern pattern, float now)
        {
            // The cooldown counts from the start of the pattern, not its end.
            ready[pattern] = now + Cooldown(pattern);

            last = pattern;
            patternRunning = true;
            GameObject toward = target ? target.gameObject : null;
            EntityState attack;
            switch (pattern)
            {
                case Pattern.Gokakyu: attack = new BossGokakyu { target = toward }; break;
                case Pattern.Hosenka: attack = new BossHosenka { target = toward }; break;
                case Pattern.Nagashi: attack = new BossNagashi { target = toward }; break;
                case Pattern.Charge: attack = new BossChidoriCharge { target = toward }; break;
                case Pattern.Daija: attack = new BossDaija { target = toward }; break;
                case Pattern.Dive: attack = new BossDive { target = toward }; break;
                case Pattern.Spears: attack = new BossSpears { target = toward }; break;
                case Pattern.SkyFire: attack = new BossSkyFire { target = toward }; break;
                case Pattern.Grab: attack = new BossGrab { target = toward }; break;
                case Pattern.River: attack = new BossRiver { target = toward }; break;
                case Pattern.Kirin: attack = new BossKirin { target = toward }; break;
                case Pattern.Katon: attack = new BossKaton { target = toward }; break;
                case Pattern.Gust: attack = new BossGust { target = toward }; break;
                default: return;
            }
            Log.Info("the rival: " + pattern + " at " + (target ? target.GetDisplayName() : "no one"));
            Do(attack);
        }

        SasukeBossBrain.Pattern Choose(int phase, float now, float distance, bool level, KizunaArena arena)
        {
            HealthComponent health = body.healthComponent;
            // Health fraction; treated as full when full health is zero.
            float left = health.fullHealth > 0 ? health.health / health.fullHealth : 1;

            List<Pattern> choose = new();

            if (phase == 1)
            {
                bool inside = arena != null && arena.OnFloor(body.footPosition, 4);

                bool cursed = SasukeBossMechanics.Cursed(body);
                if (Ready(Pattern.Gokakyu, now) && distance >= 8) choose.Add(Pattern.Gokakyu);
                if (Ready(Pattern.Hosenka, now)) choose.Add(Pattern.Hosenka);
                // nagashiRings[^1] is the last ring's size. Nagashi needs two-thirds health or
                // less, plus a target within it on the same level or any foe in the river.
                if (left <= .66f && Ready(Pattern.Nagashi, now) && (level && distance <= SasukeBossValues.nagashiRings[^1] || AnyInRiver()))
                    choose.Add(Pattern.Nagashi);
                if (level && Ready(Pattern.Charge, now) && (distance >= 8 || cursed)) choose.Add(Pattern.Charge);
                // Daija needs a third of health or less, the same level, and the boss on the arena
                // floor or no arena at all.
                if (left <= .33f && Ready(Pattern.Daija, now)
                    && (inside || arena == null) && level)
                    choose.Add(Pattern.Daija);
                if (Ready(Pattern.Katon, now) && (distance >= 10 || cursed)) choose.Add(Pattern.Katon);
            }
            else
            {
                // Kirin ignores cooldowns and the no-repeat rule. Each threshold fires once: a
                // boss dropping from 70% to 10% gets one Kirin on this check and the second on the
                // next.
                if ((kirins == 0 && left <= .6f) || (kirins == 1 && left <= .15f))
                {
                    kirins++;
                    return Pattern.Kirin;
                }
                if (Ready(Pattern.Dive, now)) choose.Add(Pattern.Dive);
                if (Ready(Pattern.Spears, now)) choose.Add(Pattern.Spears);
                if (Ready(Pattern.SkyFire, now)) choose.Add(Pattern.SkyFire);
                if (Ready(Pattern.Grab, now) && distance <= 40) choose.Add(Pattern.Grab);
                if (Ready(Pattern.River, now) && AnyInRiver()) choose.Add(Pattern.River);
                if (Ready(Pattern.Gust, now) && AnyNear(10)) choose.Add(Pattern.Gust);
            }

            // Not the same pattern twice running when there is anything else.
            if (choose.Count > 1) choose.Remove(last);
            return choose.Count > 0 ? choose[Random.Range(0, choose.Count)] : Pattern.None;
        }

        /// <summary>
        /// Seconds until a pattern may repeat; Kirin and None fall to 5.
        /// </summary>
        static float Cooldown(Pattern pattern) => pattern switch
        {
            Pattern.Gokakyu => 15, Pattern.Hosenka => 12, Pattern.Nagashi => 25, Pattern.Charge => 18,
            Pattern.Daija => 35, Pattern.Dive => 14, Pattern.Spears => 16, Pattern.SkyFire => 15,
            Pattern.Grab => 20, Pattern.River => 22, Pattern.Katon => 14, Pattern.Gust => 16,
            _ => 5,
        };

        /// <summary>
        /// A cursed boss treats every pattern as ready.
        /// </summary>
        bool Ready(Pattern pattern, float now) => SasukeBossMechanics.Cursed(body) || !ready.TryGetValue(pattern, out float at) || now >= at;

        internal void Unleash()
        {
            // The next step that passes the early returns reaches the pattern check.
            nextPattern = Time.fixedTime;
        }

        // Hurt for a large share of his health in the last moment.
        bool Pressed(float now)
        {
            float recent = 0;
            foreach (Hurt hurt in hurts)
                if (now - hurt.at <= 1.5f)
                    recent += hurt.amount;
            // Example: with 10000 full health, 400 damage within 1.5 seconds counts as pressed.
            return recent >= body.healthComponent.fullHealth * .04f;
        }

        bool AnyNear(float reach)
        {
            // The loop variable hides the field; this.body is the boss.
            foreach (CharacterBody body in BossStrike.Foes(Team))
            {
                float near = reach + body.radius + this.body.radius;
                if ((body.corePosition - this.body.corePosition).sqrMagnitude < near * near)
                    return true;
            }
            return false;
        }

        bool AnyInRiver()
        {
            foreach (CharacterBody body in BossStrike.Foes(Team))
                if (BossStrike.InRiver(body))
                    return true;
            return false;
        }
    }
}
