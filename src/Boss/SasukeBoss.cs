/*
 * Builds a giant, AI-driven boss version of Sasuke from the survivor's body prefab and registers
 * it as a Kizuna rival. Init creates the hidden seal buff, then the body, then the master, then
 * the entity states, and hooks two global events. The stat hook reads the shared bodyIndex and
 * sealBuff to give the sealed phase its bonus, and the damage hook passes every blow on the boss
 * to its SasukeBossBrain. Three server console commands force a pattern, deal damage or raise
 * clouds for testing. A nested Rewards component sets gold, experience and the drop table when the
 * boss spawns.
 */
using System;
using System.Linq;
using EntityStates;
using KizunaMod;
using R2API;
using R2API.Utils;
using RoR2;
using RoR2.CharacterAI;
using SasukeShippudenMod.Modules;
using SasukeShippudenMod.Survivors.SasukeShippuden.Nature;
using SasukeShippudenMod.Survivors.SasukeShippuden.SkillStates;
using UnityEngine;
using UnityEngine.Networking;
using Language = SasukeShippudenMod.Modules.Language;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Boss
{
    /// <summary>
    /// Sasuke as the Kizuna rival boss: a giant body with its own states,
    /// and the Cursed Seal as his second phase.
    /// </summary>
    public static class SasukeBoss
    {
        public const string BODY = "QuaneniaSasukeShippudenBossBody";
        public const string MASTER = "QuaneniaSasukeShippudenBossMaster";
        private const string TOKEN = "QUANENIA_SASUKESHIPPUDEN_BOSS_";

        public static GameObject bodyPrefab;
        public static GameObject masterPrefab;
        /// <summary>Cursed Seal level 2 on the rival — the phase-2 tag, and its stat bonus.</summary>
        public static BuffDef sealBuff;

        public static void Init(GameObject sasukeBodyPrefab, AssetBundle bundle)
        {
            // Created before everything else because IsSealed and the stat hook read this field;
            // the buff is hidden, so the phase change shows through KizunaRivalBoss and not on the
            // buff bar.
            sealBuff = Content.CreateAndAddBuff("SasukeShippudenBossSeal", null, new Color(0.5f, 0.25f, 0.85f), false, false);
            sealBuff.isHidden = true;

            SasukeBossMechanics.Init();
            AddTokens();
            BossVfx.Init(bundle);
            BossStrike.Init();
            // CreateMaster reads bodyPrefab, so it must run after CreateBody.
            CreateBody(sasukeBodyPrefab);
            CreateMaster();
            SasukeBossClouds.Init();
            AddStates();
            // Both hooks are static subscriptions, so calling Init twice would apply the seal
            // bonus twice and forward each blow twice.
            RecalculateStatsAPI.GetStatCoefficients += OnGetStatCoefficients;
            GlobalEventManager.onServerDamageDealt += OnServerDamageDealt;
            // BodyCatalog isn't filled at plugin load: resolve once it is
            RoR2Application.onLoad += () => bodyIndex = BodyCatalog.FindBodyIndex(bodyPrefab);

            KizunaRivals.Register("Shippuden", false, masterPrefab);
        }

        /// <summary>
        /// The None check keeps bodies with an unresolved index from matching while bodyIndex is
        /// still None, so IsBoss stays false until the catalog lookup has run.
        /// </summary>
        public static bool IsBoss(CharacterBody body) => body && body.bodyIndex != BodyIndex.None && body.bodyIndex == bodyIndex;
        public static bool IsSealed(CharacterBody body) => body && sealBuff && body.HasBuff(sealBuff);

        /// <summary>Cursed Seal 2: on or off. Server-side.</summary>
        public static void SetSeal(CharacterBody body, bool on)
        {
            // Server-only; the HasBuff checks make repeated calls harmless, so turning the seal on
            // twice still leaves a single stack.
            if (!NetworkServer.active || !body || !sealBuff) return;
            if (on && !body.HasBuff(sealBuff)) body.AddBuff(sealBuff);
            else if (!on && body.HasBuff(sealBuff)) body.RemoveBuff(sealBuff);
        }

        /// <summary>
        /// Stays None until RoR2Application.onLoad resolves it from bodyPrefab.
        /// </summary>
        private static BodyIndex bodyIndex = BodyIndex.None;

        private static void CreateBody(GameObject sasukeBodyPrefab)
        {
            // The clone gets its own name, and every change below edits only the clone, never the
            // survivor prefab passed in.
            bodyPrefab = PrefabAPI.InstantiateClone(sasukeBodyPrefab, BODY);

            // the boss runs Sasuke's skeleton, never his player pieces
            foreach (System.Type t in new[]
                     {
                        typeof(Forms.FormController),
                        typeof(Survivors.SasukeShippuden.CursedSeal.CursedSealWings),
                        typeof(Components.SasukeVoice),
                        typeof(BladeNature),
                        typeof(Sheathe),
                     })
            {
                Component c = bodyPrefab.GetComponent(t);
                // DestroyImmediate removes each component at once, so later GetComponent calls in
                // this method no longer find it.
                if (c) UnityEngine.Object.DestroyImmediate(c);
            }
            Skills.ClearGenericSkills(bodyPrefab);
            var skills = bodyPrefab.GetComponent<SkillLocator>();
            skills.passiveSkill.enabled = false;
            // All four slots are cleared along with the GenericSkills, so the locator keeps no
            // reference to the removed skills.
            skills.primary = skills.secondary = skills.utility = skills.special = null;

            var body = bodyPrefab.GetComponent<CharacterBody>();
            body.baseNameToken = TOKEN + "NAME";
            body.subtitleNameToken = TOKEN + "SUBTITLE";
            // Health grows by the per-level value for each level above the first: at level 3 that
            // is 2600 + 780 × 2 = 4160.
            body.baseMaxHealth = 2600f;
            body.levelMaxHealth = 780f;
            body.baseRegen = 0f;
            body.levelRegen = 0f;
            body.baseArmor = 20f;
            body.levelArmor = 0f;
            body.baseDamage = 16f;
            // Damage follows the same rule: at level 3 it is 16 + 3.2 × 2 = 22.4.
            body.levelDamage = 3.2f;
            body.baseMoveSpeed = 13f;
            body.levelMoveSpeed = 0f;
            body.baseJumpCount = 1;
            body.isChampion = true;
            // The Golem hull makes the AI path on the node graph built for large bodies, which
            // fits the scaled capsule below.
            body.hullClassification = HullClassification.Golem;
            body.bodyFlags |= CharacterBody.BodyFlags.ImmuneToExecutes | CharacterBody.BodyFlags.IgnoreFallDamage;
            body.preferredPodPrefab = null;
            // The body and its "Body" state machine both start in BossEntrance, so the boss always
            // opens with its entrance.
            body.preferredInitialStateType = new SerializableEntityStateType(typeof(BossEntrance));

            // giant scaling: the model, the child anchors and the capsule
            var modelLocator = bodyPrefab.GetComponent<ModelLocator>();
            if (modelLocator && modelLocator.modelTransform) modelLocator.modelTransform.localScale *= 2.5f;
            // This loop reaches only the direct children of the root, so an anchor at (0, 1, 0)
            // moves to (0, 2.5, 0) to keep its place on the larger model.
            foreach (Transform child in bodyPrefab.transform) child.localPosition *= 2.5f;
            var motor = bodyPrefab.GetComponent<KinematicCharacterController.KinematicCharacterMotor>();
            // Radius, height and offset are all scaled by the same 2.5 as the model, so the
            // collision capsule keeps its shape around the bigger body.
            if (motor && motor.Capsule) motor.SetCapsuleDimensions(motor.CurrentCapsuleRadius * 2.5f, motor.CurrentCapsuleHeight * 2.5f, motor.CurrentCapsuleYOffset * 2.5f);
            var charMotor = bodyPrefab.GetComponent<CharacterMotor>();
            // Knockback force is divided by mass, so a mass of 3000 leaves pushes from attacks
            // with little effect.
            if (charMotor) charMotor.mass = 3000f;

            var setStateOnHurt = bodyPrefab.GetComponent<SetStateOnHurt>();
            if (setStateOnHurt)
            {
                setStateOnHurt.canBeHitStunned = false;
                setStateOnHurt.canBeStunned = false;
                setStateOnHurt.canBeFrozen = false;
            }

            // The cloned prefab must have a state machine with the custom name "Body"; otherwise
            // this lookup returns null and the next line throws.
            var machine = EntityStateMachine.FindByCustomName(bodyPrefab, "Body");
            machine.initialStateType = new SerializableEntityStateType(typeof(BossEntrance));
            machine.mainStateType = new SerializableEntityStateType(typeof(BossMain));

            // This assumes the prefab already has a CharacterDeathBehavior; no null check is made.
            bodyPrefab.GetComponent<CharacterDeathBehavior>().deathState = new SerializableEntityStateType(typeof(BossDeath));

            // the phase change: the Cursed Seal
            var rival = bodyPrefab.AddComponent<KizunaRivalBoss>();
            // BossAwaken is the state KizunaRivalBoss uses for the move into phase two.
            rival.transitionState = new SerializableEntityStateType(typeof(BossAwaken));
            rival.phaseTwoNameToken = TOKEN + "NAME";        // "Sasuke Uchiha" — the seal doesn't rename him
            rival.phaseTwoSubtitleToken = TOKEN + "SEAL_SUBTITLE";
            rival.phaseTwoHealth = 1.1f;
            rival.longestChange = 15f;

            bodyPrefab.AddComponent<SasukeBossBrain>();
            bodyPrefab.AddComponent<SasukeBossLook>();
            // Added only when the clone lacks one, because Rewards.Start reads this DeathRewards
            // and would otherwise do nothing.
            if (!bodyPrefab.GetComponent<DeathRewards>()) bodyPrefab.AddComponent<DeathRewards>();
            bodyPrefab.AddComponent<Rewards>();
            SasukeBossMechanics.Setup(bodyPrefab);

            Content.AddCharacterBodyPrefab(bodyPrefab);
        }

        private static void CreateMaster()
        {
            // The blank master is built for bodyPrefab, so this master spawns the boss body.
            masterPrefab = Prefabs.CreateBlankMasterPrefab(bodyPrefab, MASTER);

            var ai = masterPrefab.GetComponent<BaseAI>();
            ai.aimVectorDampTime = 0.1f;
            ai.aimVectorMaxSpeed = 360f;
            // With full vision the AI can pick targets it has no line of sight to.
            ai.fullVision = true;
            ai.neverRetaliateFriendlies = true;

            // BaseAI checks skill drivers in the order they were added, and the first match wins.
            // A target 5 m away falls within Hold Close's 7 m, so the boss stops and faces it; at
            // 12 m Hold Close fails and Chase takes over. Neither driver uses a skill.
            var hold = masterPrefab.AddComponent<AISkillDriver>();
            hold.customName = "Hold Close";
            hold.skillSlot = SkillSlot.None;
            hold.requireSkillReady = false;
            hold.minDistance = 0f;
            hold.maxDistance = 7f;
            hold.moveTargetType = AISkillDriver.TargetType.CurrentEnemy;
            hold.movementType = AISkillDriver.MovementType.Stop;
            hold.aimType = AISkillDriver.AimType.AtMoveTarget;
            hold.moveInputScale = 1f;

            var chase = masterPrefab.AddComponent<AISkillDriver>();
            chase.customName = "Chase";
            chase.skillSlot = SkillSlot.None;
            chase.requireSkillReady = false;
            chase.minDistance = 0f;
            chase.maxDistance = float.PositiveInfinity;
            chase.moveTargetType = AISkillDriver.TargetType.CurrentEnemy;
            // Chase drops the line-of-sight requirement and has no distance limit, so some driver
            // always applies once the boss has a current enemy.
            chase.activationRequiresTargetLoS = false;
            chase.movementType = AISkillDriver.MovementType.ChaseMoveTarget;
            chase.aimType = AISkillDriver.AimType.AtMoveTarget;
            chase.moveInputScale = 1f;
        }

        private static void AddStates()
        {
            foreach (System.Type t in new[]
                     {
                         typeof(BossMain),
                         typeof(BossSealMain),
                         typeof(BossEntrance),
                         typeof(BossCombo),
                         typeof(BossLeap),
                         typeof(BossRest),
                         typeof(BossSidestep),
                         typeof(BossAwaken),
                         typeof(BossDeath),
                         typeof(BossGokakyu),
                         typeof(BossHosenka),
                         typeof(BossNagashi),
                        typeof(BossChidoriCharge),
                        typeof(BossDaija),
                        typeof(BossFlyTo),
                        typeof(BossClaws),
                        typeof(BossPhoenix),
                        typeof(BossDive),
                        typeof(BossSpears),
                        typeof(BossSkyFire),
                        typeof(BossGrab),
                        typeof(BossRiver),
                        typeof(BossKirin),
                        typeof(BossChidoriBlade),
                        typeof(BossKaton),
                        typeof(BossGust),
                        typeof(BossSealStrikes),
                        typeof(BossCurseRise),
                        typeof(BossCurseBurn),
                        typeof(BossCrash),
                     })
            {
                // Each state is added to the mod's content, so any new boss state has to be added
                // to this list too.
                Content.AddEntityState(t);
            }
        }

        /// <summary>The Cursed Seal: -5 armor, +0.2 damage, about +7.7% speed.</summary>
        private static void OnGetStatCoefficients(CharacterBody sender, RecalculateStatsAPI.StatHookEventArgs args)
        {
            // The bonus needs both checks, so another body that somehow carries sealBuff gets
            // nothing.
            if (!IsBoss(sender) || !IsSealed(sender)) return;
            // These are additive modifiers: the damage bonus adds 0.2 to the multiplier, giving
            // 1.2× before other sources.
            args.armorAdd += -5f;
            args.damageMultAdd += 0.2f;
            args.moveSpeedMultAdd += 0.07692313f;  // about +1 at his base speed of 13
        }

        private static void OnServerDamageDealt(DamageReport report)
        {
            // The event is server-only. attackerBody may be null, for example for damage with no
            // attacker, and the brain receives it as given.
            if (report == null || !IsBoss(report.victimBody)) return;
            var brain = report.victimBody.GetComponent<SasukeBossBrain>();
            if (brain) brain.Hurted(report.attackerBody, report.damageDealt);
        }

        private static void AddTokens()
        {
            // These entries have no language argument, so they form the default text; the Spanish
            // loop below adds the same keys for two Spanish locales.
            Language.Add(TOKEN + "NAME", "Sasuke Uchiha");
            Language.Add(TOKEN + "SUBTITLE", "The Avenger");
            Language.Add(TOKEN + "SEAL_SUBTITLE", "Cursed Seal, Level Two");
            Language.Add(TOKEN + "CLOUD_NAME", "Heated Cloud");
            Language.Add(TOKEN + "KIRIN", "<style=cIsDamage>The storm is gathering...</style>");
            Language.Add(TOKEN + "SWEEP", "<style=cIsUtility>The Cursed Seal's wings sweep the pillar: the fight goes down to the river.</style>");

            // Spanish
            foreach (string lang in new[] { "es-419", "es-ES" })
            {
                Language.Add(TOKEN + "NAME", "Sasuke Uchiha", lang);
                Language.Add(TOKEN + "SUBTITLE", "El vengador", lang);
                Language.Add(TOKEN + "SEAL_SUBTITLE", "Sello Maldito, nivel 2", lang);
                Language.Add(TOKEN + "CLOUD_NAME", "Nube caldeada", lang);
                Language.Add(TOKEN + "KIRIN", "<style=cIsDamage>La tormenta se forma…</style>", lang);
                Language.Add(TOKEN + "SWEEP", "<style=cIsUtility>Las alas del Sello Maldito barren el pilar: la pelea baja al río.</style>", lang);
            }
        }

        /// <summary>
        /// Lets other boss classes build keys with the same prefix, such as Token("KIRIN").
        /// </summary>
        internal static string Token(string name) => TOKEN + name;

        /// <summary>
        /// Dev console (Sasuke): the rival's next pattern, whatever its rules say.
        /// </summary>
        [ConCommand(commandName = "ssboss_pattern", flags = ConVarFlags.ExecuteOnServer, helpText = "Sasuke boss dev: ssboss_pattern <Gokakyu|Hosenka|Katon|Nagashi|Charge|Daija|Dive|Spears|SkyFire|Grab|River|Gust|Kirin> = the rival's next pattern, whatever its rules say")]
        private static void CCPattern(ConCommandArgs args)
        {
            // The parse ignores case. On a missing or unknown name, the command prints every name
            // in the Pattern enum and changes nothing.
            if (args.Count == 0 || !Enum.TryParse(args[0], true, out SasukeBossBrain.Pattern pattern))
            {
                Debug.Log("[SasukeShippuden] ssboss_pattern <" + string.Join("|", Enum.GetNames(typeof(SasukeBossBrain.Pattern))) + ">");
                return;
            }
            // forced is a static field, so it is shared by every boss instance.
            SasukeBossBrain.forced = pattern;
            Debug.Log("[SasukeShippuden] the rival's next pattern: " + pattern);
        }

        /// <summary>Dev: takes the rival down by a share of his health as one blow (arg, 0.1 by default), from the first player.</summary>
        [ConCommand(commandName = "ssboss_hurt", flags = ConVarFlags.ExecuteOnServer, helpText = "Sasuke boss dev: ssboss_hurt [share] = the rival takes that share of his health (0.1 by default) from the first player, as a blow (his first bar still can't kill him)")]
        private static void CCHurt(ConCommandArgs args)
        {
            // With no argument, 10% is used: a boss with 4160 combined health takes 416.
            float share = args.Count > 0 ? args.GetArgFloat(0) : 0.1f;
            // With no player or no player body, attacker stays null and the blow has no source.
            var m = PlayerCharacterMasterController.instances.Count > 0 ? PlayerCharacterMasterController.instances[0].master : null;
            GameObject attacker = m && m.GetBody() ? m.GetBody().gameObject : null;
            // The loop runs over a copy, because damage that kills the boss can change the live
            // instance list during iteration.
            foreach (CharacterBody body in new System.Collections.Generic.List<CharacterBody>(CharacterBody.readOnlyInstancesList))
            {
                if (!IsBoss(body) || !body.healthComponent || !body.healthComponent.alive) continue;
                body.healthComponent.TakeDamage(new DamageInfo
                {
                    attacker = attacker, inflictor = attacker,
                    damage = body.healthComponent.fullCombinedHealth * share, position = body.corePosition,
                    procCoefficient = 0f, damageType = DamageType.BypassArmor | DamageType.BypassBlock,
                });
                Debug.Log("[SasukeShippuden] the rival: " + body.healthComponent.combinedHealth.ToString("0") + "/" + body.healthComponent.fullCombinedHealth.ToString("0"));
            }
        }

        /// <summary>
        /// Dev console (Sasuke): n heated clouds directly over the rival.
        /// </summary>
        [ConCommand(commandName = "ssboss_clouds", flags = ConVarFlags.ExecuteOnServer, helpText = "Sasuke boss dev: ssboss_clouds [n] = n heated clouds over the rival (3 by default)")]
        private static void CCClouds(ConCommandArgs args)
        {
            // The default is three clouds; zero or a negative count raises none and only logs the
            // current total.
            int amount = args.Count > 0 ? args.GetArgInt(0) : 3;
            foreach (CharacterBody body in new System.Collections.Generic.List<CharacterBody>(CharacterBody.readOnlyInstancesList))
            {
                if (!IsBoss(body)) continue;
                for (int i = 0; i < amount; i++) SasukeBossClouds.Raise(body);
                Debug.Log("[SasukeShippuden] heated clouds: " + SasukeBossClouds.Count(body));
            }
        }

        /// <summary>
        /// The rival's gold, experience and boss drops, scaled by the run's difficulty.
        /// </summary>
        private class Rewards : MonoBehaviour
        {
            /// <summary>
            /// The base amount is cost × share = 120 before difficulty scaling.
            /// </summary>
            private const float cost = 600f;
            private const float share = 0.2f;

            private void Start()
            {
                var rewards = GetComponent<DeathRewards>();
                if (!NetworkServer.active || !rewards || !Run.instance) return;
                // Start runs once on spawn, so the reward uses the difficulty at that moment. A
                // coefficient of 2.51 gives 120 × 2.51 = 301.2, cut to 301 by the uint cast; the
                // floor of 1 keeps the reward above zero.
                uint amount = (uint)Mathf.Max(1f, cost * share * Run.instance.compensatedDifficultyCoefficient);
                rewards.goldReward = amount;
                rewards.expReward = amount;
                // Server-only like the rest of Start, so clients never overwrite these values.
                rewards.bossDropTable = Survivors.SasukeShippuden.Items.SasukeItems.dropTable;
            }
        }
    }
}
