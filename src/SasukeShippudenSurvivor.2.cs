/*
 * Builds the Sasuke survivor on the SurvivorBase helper. It declares body stats, renderers and
 * prefab names, then InitializeCharacter runs a setup chain: scale the model, load sound banks and
 * content modules, create state machines, skills, skins, AI, hitboxes and body components.
 * Hitboxes are sized against the already-scaled model, so scaling must come first. At runtime two
 * static hooks watch every body. A stat hook slows bodies carrying Sasuke's slow or breathing
 * buffs. A server-side damage hook, for hits dealt by a Sasuke body, builds heat, launches chain
 * lightning, forwards hits to SasukeKizuna and adds extra knockback on killing primary hits.
 */
using System.Collections.Generic;
using UnityEngine;
using RoR2;
using EntityStates;
using UnityEngine.Networking;
using SasukeShippudenMod.Modules.Characters;
using SasukeShippudenMod.Modules;
using SasukeShippudenMod.Forms;
using SasukeShippudenMod.Survivors.SasukeShippuden.CursedSeal;
using SasukeShippudenMod.Survivors.SasukeShippuden.Components;
using SasukeShippudenMod.Survivors.SasukeShippuden.Bonds;
using SasukeShippudenMod.Survivors.SasukeShippuden.Nature;
using SasukeShippudenMod.Survivors.SasukeShippuden.SkillStates;
using RoR2.Skills;
using R2API;

namespace SasukeShippudenMod.Survivors.SasukeShippuden
{
    public class SasukeShippudenSurvivor : SurvivorBase<SasukeShippudenSurvivor>
    {
        /// <summary>
        /// Shared prefix for every language token built in this class, such as the name, subtitle
        /// and skill tokens below; it is also handed to the base as survivorTokenPrefix.
        /// </summary>
        public const string SASUKE_PREFIX = "QUANENIA_SASUKESHIPPUDEN_";

        /// <summary>
        /// Filled by AddSpecialSkills; the other skill defs live only in local variables, but this
        /// one stays reachable statically after setup.
        /// </summary>
        public static SkillDef kirinSkill;

        // lightning chain targets for Kizuna current hits
        private const int kizunaChainTargets = 5;

        //used when building your character using the prefab in unity
        public override string assetBundleName => "sasukeshippudenbundle";

        //the name of the prefab we will create. conventionally ending in "Body". this must be unique if you are not using a mod prefix helper
        public override string bodyName => "SasukeShippudenBody";

        //name of the ai master for your character's body, most of the time the ai will not be used but it still requires a unique one. Also must be unique.
        public override string masterName => "SasukeShippudenMonsterMaster";

        //the name of the prefab your character's model is parented under. Conventionally ending in "Model"
        public override string modelPrefabName => "mdlSasukeShippuden";

        public override string displayPrefabName => "SasukeShippudenDisplay";

        public override string survivorTokenPrefix => SASUKE_PREFIX;

        /// <summary>
        /// Built anew on each read. The stats are base values; jumpCount 2 gives one extra jump in
        /// midair.
        /// </summary>
        public override BodyInfo bodyInfo => new BodyInfo
        {
            bodyName = SasukeShippudenSurvivor.instance.bodyName,
            bodyNameToken = SASUKE_PREFIX + "NAME",
            subtitleNameToken = SASUKE_PREFIX + "SUBTITLE",

            characterPortrait = assetBundle.LoadAsset<Texture>("texSasukeShippudenIcon"),
            bodyColor = new Color(0.55f, 0.75f, 1f),
            sortPosition = 104f,
            crosshair = Asset.LoadCrosshair("SimpleDot"),
            podPrefab = null,

            maxHealth = 120f,
            healthRegen = 1.5f,
            armor = 12f,
            damage = 12f,
            moveSpeed = 7.5f,
            jumpCount = 2,
        };

        /// <summary>
        /// Pairs each of eight child objects of the model with its material from the asset bundle;
        /// the child names have to match objects under the model prefab, including the cursed seal
        /// and alternate skin pieces.
        /// </summary>
        public override CustomRendererInfo[] customRendererInfos => new CustomRendererInfo[]
        {
            new CustomRendererInfo
            {
                childName = "SasukeShippudenBody",
                material = Materials.LoadMaterial(assetBundle, "matSasukeShippudenBody")
            },
            new CustomRendererInfo
            {
                childName = "SasukeShippudenEyes",
                material = Materials.LoadMaterial(assetBundle, "matSasukeShippudenEyes")
            },
            new CustomRendererInfo
            {
                childName = "SasukeShippudenSword",
                material = Materials.LoadMaterial(assetBundle, "matSasukeShippudenSword")
            },
            new CustomRendererInfo
            {
                childName = "CursedSealBody",
                material = Materials.LoadMaterial(assetBundle, "matCursedSealBody")
            },
            new CustomRendererInfo
            {
                childName = "CursedSealEyes",
                material = Materials.LoadMaterial(assetBundle, "matCursedSealEyes")
            },
            new CustomRendererInfo
            {
                childName = "SasukeSkinBody",
                material = Materials.LoadMaterial(assetBundle, "matSasukeSkinBody")
            },
            new CustomRendererInfo
            {
                childName = "SasukeSkinHebi",
                material = Materials.LoadMaterial(assetBundle, "matSasukeSkinHebi")
            },
            new CustomRendererInfo
            {
                childName = "CursedSealHebi",
                material = Materials.LoadMaterial(assetBundle, "matCursedSealHebi")
            }
        };

        public override UnlockableDef characterUnlockableDef => null;

        public override ItemDisplaysBase itemDisplays => null;

        /// <summary>
        /// This class never assigns these prefab properties itself; they must already be set
        /// through the protected setters by the time InitializeCharacter uses them.
        /// </summary>
        public override AssetBundle assetBundle { get; protected set; }

        public override GameObject bodyPrefab { get; protected set; }

        public override CharacterBody prefabCharacterBody { get; protected set; }
        public override GameObject characterModelObject { get; protected set; }
        public override CharacterModel prefabCharacterModel { get; protected set; }
        public override GameObject displayPrefab { get; protected set; }

        public override void InitializeCharacter()
        {
            // Runs first because every later step dereferences the prefabs and model, which must
            // exist once base setup returns.
            base.InitializeCharacter();

            // Scales the model by 1.17 before AddHitboxes runs through AdditionalBodySetup, which
            // divides by this scale so hitbox sizes stay in world units; doing the hitboxes first
            // would leave them 1.17 times larger.
            characterModelObject.transform.localScale = Vector3.one * 1.17f;

            // The display prefab can be absent, so it is checked before use; AdditionalBodySetup
            // repeats the same guard.
            if (displayPrefab)
            {
                displayPrefab.transform.localScale = Vector3.one * 1.17f;
            }

            StormVoice.Init(
                "SasukeShippuden_Voices.bnk",
                "SasukeShippuden_Sfx.bnk");
            // Content modules are set up before state machines, skills and hooks that read their
            // fields, such as SasukeAssets.chidoriPrefab in ChidoriGather or the buffs in the stat
            // hook.
            SasukeDamage.Init();
            SasukeStates.Init();
            SasukeTokens.Init();
            SasukeBuffs.Init(assetBundle);
            SasukeAssets.Init(assetBundle);
            SasukeKizuna.Init(assetBundle);
            // State machines come before skills because the skill defs name the Body and Weapon
            // machines as their activation machines.
            InitializeEntityStateMachines();
            InitializeSkills();
            InitializeSkins();

            //Character Master is what governs the AI of your character when it is not controlled by a player (artifact of vengeance, goobo)
            InitializeCharacterMaster();
            // Adds hitboxes, intro and death states, components and sound bank loaders; it relies
            // on the model scale set above.
            AdditionalBodySetup();

            // Subscribes static handlers; each call adds another subscription, so running this
            // twice would make every handler fire twice.
            AddHooks();
            CursedSealTokens.Init();
            CursedSealContent.Init(assetBundle, bodyName);
            CursedSealContent.AddHooks();
            bodyPrefab.AddComponent<FormController>();
            bodyPrefab.AddComponent<CursedSealWings>();
        }
        private void AdditionalBodySetup()
        {
            AddHitboxes();
            // Spawned bodies enter SasukeIntro first.
            prefabCharacterBody.preferredInitialStateType = new SerializableEntityStateType(typeof(SasukeIntro));
            bodyPrefab.AddComponent<BladeNature>();
            bodyPrefab.AddComponent<Sheathe>();
            characterModelObject.AddComponent<BladeTrail>();
            characterModelObject.AddComponent<BladeCurrent>();
            characterModelObject.AddComponent<ModelTilt>();
            // The prefab must already carry a CharacterDeathBehavior for this assignment; it swaps
            // in Commando's death state.
            bodyPrefab.GetComponent<CharacterDeathBehavior>().deathState
                = new SerializableEntityStateType(typeof(EntityStates.Commando.DeathState));
            Ragdoll.Setup(characterModelObject);
            bodyPrefab.AddComponent<SasukeVoice>();

            if (displayPrefab)
            {
                displayPrefab.AddComponent<SasukeLobbyVoice>();
            }

            // The same sound bank list is loaded on the in-run body and the lobby display; a
            // missing display is skipped by the continue.
            foreach (GameObject voiceParent in new[] { bodyPrefab, displayPrefab })
            {
                if (!voiceParent)
                {
                    continue;
                }

                var soundBanks = voiceParent.AddComponent<RoR2.WwiseUtils.SoundbankLoader>();
                soundBanks.soundbankStrings = SasukeSounds.soundbanks;
            }
        }
        /// <summary>
        /// Each group holds one box; offsets and sizes are in world units from the model's origin,
        /// with z pointing forward.
        /// </summary>
        public void AddHitboxes()
        {
            // The 1.4 factor enlarges only the two Kusanagi boxes: KusanagiHitbox is centered 1.82
            // ahead and sized 3.36 by 3.36 by 3.64, the wide one centered 1.96 ahead and sized
            // 5.04 by 4.2 by 4.2.
            float scale = 1.4f;
            Prefabs.SetupHitBoxGroup(characterModelObject, "KusanagiGroup", new[]
            {
                CreateHitboxTransform(
                    "KusanagiHitbox",
                    new Vector3(0f, 1.1f, 1.3f * scale),
                    new Vector3(2.4f, 2.4f, 2.6f) * scale)
            });

            Prefabs.SetupHitBoxGroup(characterModelObject, "KusanagiWideGroup", new[]
            {
                CreateHitboxTransform(
                    "KusanagiWideHitbox",
                    new Vector3(0f, 1.2f, 1.4f * scale),
                    new Vector3(3.6f, 3f, 3f) * scale)
            });

            // The thrust box is centered at half its length plus 0.2, so with length 8 it spans
            // from 0.2 to 8.2 units in front of the origin.
            float thrustLength = 8f;
            Prefabs.SetupHitBoxGroup(characterModelObject, "ThrustGroup", new[]
            {
                CreateHitboxTransform(
                    "ThrustHitbox",
                    new Vector3(0f, 1.1f, (thrustLength * 0.5f) + 0.2f),
                    new Vector3(3f, 2.6f, thrustLength))
            });

            // The three seal boxes use fixed values without the 1.4 factor.
            Prefabs.SetupHitBoxGroup(characterModelObject, "SealStrikeGroup", new[]
            {
                CreateHitboxTransform(
                    "SealStrikeHitbox",
                    new Vector3(0f, 1.2f, 2.1f),
                    new Vector3(4.6f, 3.6f, 4.4f))
            });

            Prefabs.SetupHitBoxGroup(characterModelObject, "SealAirGroup", new[]
            {
                CreateHitboxTransform(
                    "SealAirHitbox",
                    new Vector3(0f, 0.9f, 2f),
                    new Vector3(4.6f, 4.6f, 4.6f))
            });

            Prefabs.SetupHitBoxGroup(characterModelObject, "SealChidoriGroup", new[]
            {
                CreateHitboxTransform(
                    "SealChidoriHitbox",
                    new Vector3(0f, 1.1f, 1.2f),
                    new Vector3(3.4f, 3f, 3.4f))
            });
        }
        /// <summary>
        /// Creates a child of the model and converts world-unit offsets and sizes into the model's
        /// local space.
        /// </summary>
        private Transform CreateHitboxTransform(string name, Vector3 localPosition, Vector3 size)
        {
            Transform modelBase = characterModelObject.transform;
            Transform hitbox = new GameObject(name).transform;
            hitbox.SetParent(modelBase, false);

            // Divide out the model scale so the hitbox keeps the given
            // position and size regardless of the model's scale.
            Vector3 scale = modelBase.lossyScale;
            // With the model at lossyScale 1.17, a requested z of 1.82 becomes local 1.82 / 1.17 ≈
            // 1.56, which the parent's scale turns back into 1.82.
            hitbox.localPosition = new Vector3(
                localPosition.x / scale.x,
                localPosition.y / scale.y,
                localPosition.z / scale.z);
            hitbox.localScale = new Vector3(
                size.x / scale.x,
                size.y / scale.y,
                size.z / scale.z);

            return hitbox;
        }
        // Called before SetEntityStateMachine to initialize any custom SkillStateMachines
        // Usually for skills such as Miner's pickaxe mode, Captain's supply drop mode
        public  override void InitializeEntityStateMachines()
        {
            //clear the prefab's existing state machines from base commando
            Prefabs.ClearEntityStateMachines(bodyPrefab);

            //the main "Body" state machine has some special properties
            Prefabs.AddMainEntityStateMachine(bodyPrefab, "Body", typeof(SasukeShippudenMain), typeof(EntityStates.SpawnTeleporterState));

            // The Weapon machine is the activation machine for the primary, secondary and special
            // skills below.
            Prefabs.AddEntityStateMachine(bodyPrefab, "Weapon", null, null, true, true);
        }
        public override void InitializeSkills()
        {
            // Existing generic skills are cleared first so slots left on the base prefab don't
            // remain beside the ones created below.
            Skills.ClearGenericSkills(bodyPrefab);
            AddPassiveSkill();
            AddPrimarySkills();
            AddSecondarySkills();
            AddUtilitySkills();
            AddSpecialSkills();
        }
        private void AddPassiveSkill()
        {
            // The passive is only a display entry on the SkillLocator, with a name, description
            // and icon; it holds no state of its own.
            bodyPrefab.GetComponent<SkillLocator>().passiveSkill = new SkillLocator.PassiveSkill
            {
                enabled = true,
                skillNameToken = SASUKE_PREFIX + "PASSIVE_NAME",
                skillDescriptionToken = SASUKE_PREFIX + "PASSIVE_DESCRIPTION",
                icon = assetBundle.LoadAsset<Sprite>("texSasukeShippudenPassiveIcon")
            };
        }
        private void AddPrimarySkills()
        {
            Skills.CreateGenericSkillWithSkillFamily(bodyPrefab, SkillSlot.Primary, false);

            // Five-step sword combo.
            var kusanagi = Skills.CreateSkillDef<SlotSteppedSkillDef>(new SkillDefInfo(
                "SasukeShippudenKusanagi",
                SASUKE_PREFIX + "PRIMARY_KUSANAGI_NAME",
                SASUKE_PREFIX + "PRIMARY_KUSANAGI_DESCRIPTION",
                assetBundle.LoadAsset<Sprite>("texSasukeShippudenPrimaryIcon"),
                new SerializableEntityStateType(typeof(SasukePrimary)),
                "Weapon",
                true));
            kusanagi.stepCount = 5;
            kusanagi.stepGraceDuration = 0.6f;

            Skills.AddPrimarySkills(bodyPrefab, new[] { kusanagi });
        }
        private void AddSecondarySkills()
        {
            Skills.CreateGenericSkillWithSkillFamily(bodyPrefab, SkillSlot.Secondary, false);

            // Katon runs on the Weapon machine with one stock and a 5 second recharge;
            // mustKeyPress means holding the key does not recast it, and activation stops
            // sprinting.
            var katonSkillDef = Skills.CreateSkillDef(new SkillDefInfo
            {
                skillName = "SasukeShippudenKaton",
                skillNameToken = SASUKE_PREFIX + "SECONDARY_KATON_NAME",
                skillDescriptionToken = SASUKE_PREFIX + "SECONDARY_KATON_DESCRIPTION",
                skillIcon = assetBundle.LoadAsset<Sprite>("texSasukeShippudenSecondaryIcon"),
                activationState = new SerializableEntityStateType(typeof(KatonSeals)),
                activationStateMachineName = "Weapon",
                interruptPriority = EntityStates.InterruptPriority.Skill,
                baseRechargeInterval = 5f,
                baseMaxStock = 1,
                rechargeStock = 1,
                requiredStock = 1,
                stockToConsume = 1,
                resetCooldownTimerOnUse = false,
                fullRestockOnAssign = true,
                dontAllowPastMaxStocks = false,
                mustKeyPress = true,
                beginSkillCooldownOnSkillEnd = false,
                isCombatSkill = true,
                canceledFromSprinting = false,
                cancelSprintingOnActivation = true,
                forceSprintDuringState = false
            });
            Skills.AddSecondarySkills(bodyPrefab, new[] { katonSkillDef });
        }
        private void AddUtilitySkills()
        {
            Skills.CreateGenericSkillWithSkillFamily(bodyPrefab, SkillSlot.Utility, false);

            // Chidori runs on the Body machine rather than Weapon, with two stocks each recharging
            // over 5 seconds, and does not stop sprinting; ChidoriGather is its entry state.
            var chidoriSkillDef = Skills.CreateSkillDef(new SkillDefInfo
            {
                skillName = "SasukeShippudenChidori",
                skillNameToken = SASUKE_PREFIX + "UTILITY_CHIDORI_NAME",
                skillDescriptionToken = SASUKE_PREFIX + "UTILITY_CHIDORI_DESCRIPTION",
                skillIcon = assetBundle.LoadAsset<Sprite>("texSasukeShippudenUtilityIcon"),
                activationState = new SerializableEntityStateType(typeof(ChidoriGather)),
                activationStateMachineName = "Body",
                interruptPriority = EntityStates.InterruptPriority.Skill,
                baseRechargeInterval = 5f,
                baseMaxStock = 2,
                rechargeStock = 1,
                requiredStock = 1,
                stockToConsume = 1,
                resetCooldownTimerOnUse = false,
                fullRestockOnAssign = true,
                dontAllowPastMaxStocks = false,
                mustKeyPress = true,
                beginSkillCooldownOnSkillEnd = false,
                isCombatSkill = true,
                canceledFromSprinting = false,
                cancelSprintingOnActivation = false,
                forceSprintDuringState = false
            });
            Skills.AddUtilitySkills(bodyPrefab, new[] { chidoriSkillDef });
        }
        private void AddSpecialSkills()
        {
            Skills.CreateGenericSkillWithSkillFamily(bodyPrefab, SkillSlot.Special, false);

            // Kirin uses PrioritySkill interrupt priority, one stock and a 10 second recharge;
            // fields not set here keep their SkillDefInfo defaults.
            kirinSkill = Skills.CreateSkillDef(new SkillDefInfo
            {
                skillName = "SasukeShippudenKirin",
                skillNameToken = SASUKE_PREFIX + "SPECIAL_KIRIN_NAME",
                skillDescriptionToken = SASUKE_PREFIX + "SPECIAL_KIRIN_DESCRIPTION",
                skillIcon = assetBundle.LoadAsset<Sprite>("texSasukeShippudenSpecialIcon"),
                activationState = new SerializableEntityStateType(typeof(KirinCast)),
                activationStateMachineName = "Weapon",
                interruptPriority = EntityStates.InterruptPriority.PrioritySkill,
                baseRechargeInterval = 10f,
                baseMaxStock = 1,
                isCombatSkill = true,
                mustKeyPress = true,
                cancelSprintingOnActivation = false
            });
            Skills.AddSpecialSkills(bodyPrefab, new[] { kirinSkill });
        }

        //Skins for the character. skins are used to change the appearance of the character in decorative ways.
        public override void InitializeSkins()
        {
            SasukeSkins.Init(
                prefabCharacterModel,
                displayPrefab,
                assetBundle.LoadAsset<Sprite>("texMainSkin"));
        }

        //Character Master is what governs the AI of your character when it is not controlled by a player (artifact of vengeance, goobo)
        public override void InitializeCharacterMaster()
        {
            // Builds the AI master from the body prefab under the unique masterName.
            SasukeAI.Init(bodyPrefab, masterName);
        }

        private void AddHooks()
        {
            // Static handlers run for every body and every damage event, so each filters for
            // relevant bodies itself.
            RecalculateStatsAPI.GetStatCoefficients += RecalculateStatsAPI_GetStatCoefficients;
            GlobalEventManager.onServerDamageDealt += OnServerDamageDealt;
            GroundFire.Init();
            NatureHud.Init();
        }

        /// <summary>
        /// Matches by body index, not name. The index is looked up on first use and cached; while
        /// the lookup still yields BodyIndex.None it is retried on each call, and the explicit None
        /// check keeps bodies without an index from matching.
        /// </summary>
        public static bool IsSasuke(CharacterBody body)
        {
            if (sasukeBodyIndex == BodyIndex.None && instance != null)
            {
                sasukeBodyIndex = BodyCatalog.FindBodyIndex(instance.bodyName);
            }

            return body
                   && body.bodyIndex != BodyIndex.None
                   && body.bodyIndex == sasukeBodyIndex;
        }

        /// <summary>
        /// Cached catalog result for IsSasuke; None means not yet found.
        /// </summary>
        private static BodyIndex sasukeBodyIndex = BodyIndex.None;

        /// <summary>
        /// Both buffs add to the same reduction term, so a body carrying both gets 1.18 in total.
        /// </summary>
        private static void RecalculateStatsAPI_GetStatCoefficients(
            CharacterBody sender,
            RecalculateStatsAPI.StatHookEventArgs args)
        {
            if (sender.HasBuff(SasukeBuffs.slowedBuff))
            {
                args.moveSpeedReductionMultAdd += 0.18f;
            }

            // Breathing fire roots the character in place.
            if (sender.HasBuff(SasukeBuffs.breathingBuff))
            {
                args.moveSpeedReductionMultAdd += 1f;
            }
        }

        /// <summary>
        /// Server-only; runs for every damage event and returns unless a Sasuke body hit a
        /// different, existing victim with damage info attached.
        /// </summary>
        private static void OnServerDamageDealt(DamageReport report)
        {
            if (!NetworkServer.active
                || report == null
                || !IsSasuke(report.attackerBody)
                || !report.victimBody)
            {
                return;
            }

            CharacterBody attacker = report.attackerBody;
            DamageInfo damageInfo = report.damageInfo;
            if (attacker == report.victimBody || damageInfo == null)
            {
                return;
            }

            // Hits tagged Shock5s are left out of the reactions below.
            bool isHorcrux = (damageInfo.damageType.damageType
                              & DamageType.Shock5s) != 0;

            // Burn and stronger-burn ticks take this branch and never reach the proc-scaled one;
            // for example five burn ticks give 1.0 heat, the same as one fire hit with proc
            // coefficient 1.
            if (report.dotType == DotController.DotIndex.Burn
                || report.dotType == DotController.DotIndex.StrongerBurn)
            {
                // Burn ticks build a little heat.
                Components.Heat.Add(attacker, 0.2f);
            }
            else if (!isHorcrux
                     && (SasukeDamage.IsFire(damageInfo)
                         || (Heats(damageInfo)
                             && (Burning(report.victimBody)
                                 || SasukeKizuna.BlackFlames(attacker, report.victimBody)))))
            {
                // Fire hits, and skill hits on burning targets, build heat
                // scaled by the proc coefficient.
                Components.Heat.Add(attacker, damageInfo.procCoefficient);
            }

            // The triggering hit's damage source is passed on so chained orbs carry the same skill
            // slot flags.
            DamageSource damageSource = damageInfo.damageType.damageSource;

            // Current hits chain a weak lightning orb to 2 targets.
            if (!isHorcrux && SasukeDamage.IsCurrent(damageInfo))
            {
                Chain(attacker, report.victim,
                    damageInfo.crit, 2, damageSource);
            }

            // Kizuna current hits chain to 5 targets.
            if (!isHorcrux && SasukeDamage.IsKizunaCurrent(damageInfo))
            {
                // The two chain checks are independent, so a hit matching both starts both orbs.
                Chain(attacker, report.victim, damageInfo.crit,
                    kizunaChainTargets, damageSource);
            }

            if (!isHorcrux)
            {
                SasukeKizuna.OnHit(report);
            }

            // Killing primary hits dealt with the standard knockback
            // force launch the victim harder.
            if (!report.victim.alive
                && (damageSource & DamageSource.Primary) != 0
                && Mathf.Abs(damageInfo.force.magnitude - 800f) < 1f)
            {
                // A force of (0, 0, 800) gives the victim a further push of (0, 0, 2000) in the
                // same direction, on top of the original force.
                report.victim.TakeDamageForce(
                    damageInfo.force.normalized
                    * 2000f,
                    true,
                    false);
            }
        }

        // Primary, secondary and utility damage counts as heating.
        private static bool Heats(DamageInfo damageInfo)
        {
            // Flag test that is true if any of the three slot bits is set; special-skill damage
            // alone does not count.
            return (damageInfo.damageType.damageSource
                    & (DamageSource.Primary | DamageSource.Secondary | DamageSource.Utility))
                   != 0;
        }

        /// <summary>
        /// True for either the base burn debuff or the stronger DLC burn.
        /// </summary>
        internal static bool Burning(CharacterBody victim)
        {
            return victim.HasBuff(RoR2.RoR2Content.Buffs.OnFire)
                   || victim.HasBuff(RoR2.DLC1Content.Buffs.StrongerBurn);
        }

        /// <summary>
        /// Fires one lightning orb from the victim to another target, which then bounces to further
        /// targets within 15 units.
        /// </summary>
        private static void Chain(
            CharacterBody attacker,
            HealthComponent victim,
            bool crit,
            int targets,
            DamageSource source)
        {
            // Returns early when the victim is gone or no orb manager exists.
            if (!victim || !RoR2.Orbs.OrbManager.instance)
            {
                return;
            }

            // Generic damage carrying the source of the triggering hit.
            DamageTypeCombo damageType =
                (DamageTypeCombo)DamageType.Generic;
            damageType.damageSource = source;

            // Each hit deals 40% of the attacker's damage stat at proc coefficient 0.3; targets 5
            // sets bouncesRemaining to 4, so one first hit plus four bounces. An attacker without
            // a team component gets TeamIndex.None.
            var orb = new RoR2.Orbs.LightningOrb
            {
                damageType = damageType,
                origin = victim.body
                    ? victim.body.corePosition
                    : victim.transform.position,
                damageValue = attacker.damage * 0.4f,
                isCrit = crit,
                bouncesRemaining = targets - 1,
                teamIndex = attacker.teamComponent
                    ? attacker.teamComponent.teamIndex
                    : TeamIndex.None,
                attacker = attacker.gameObject,
                procCoefficient = 0.3f,
                lightningType =
                    RoR2.Orbs.LightningOrb.LightningType.Ukulele,
                damageColorIndex = DamageColorIndex.Bleed,
                range = 15f
            };

            // Seeding bouncedObjects with the original victim keeps PickNextTarget and later
            // bounces from choosing it.
            orb.bouncedObjects = new List<HealthComponent>();
            orb.bouncedObjects.Add(victim);

            // With no target in range, no orb is launched at all.
            HurtBox target = orb.PickNextTarget(orb.origin);
            if (!target)
            {
                return;
            }

            orb.target = target;
            RoR2.Orbs.OrbManager.instance.AddOrb(orb);
        }
    }
}
