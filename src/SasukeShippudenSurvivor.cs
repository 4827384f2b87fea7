using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using RoR2;
using RoR2.Orbs;
using RoR2.Skills;
using R2API;
using SasukeShippudenMod.Modules;
using SasukeShippudenMod.Modules.Characters;
using SasukeShippudenMod.Survivors.SasukeShippuden.SkillStates;
using SasukeShippudenMod.Survivors.SasukeShippuden.Bonds;
using SasukeShippudenMod.Survivors.SasukeShippuden.Nature;
using SasukeShippudenMod.Survivors.SasukeShippuden.Components;
using SasukeShippudenMod.Survivors.SasukeShippuden.Boss;
using SasukeShippudenMod.Survivors.SasukeShippuden.Items;
using SasukeShippudenMod.Survivors.SasukeShippuden.CursedSeal;
using EntityStates;

namespace SasukeShippudenMod.Survivors.SasukeShippuden
{
    public class SasukeShippudenSurvivor : SurvivorBase<SasukeShippudenSurvivor>
    {
        public const string SASUKE_PREFIX = "QUANENIA_SASUKESHIPPUDEN_";
        public static SkillDef kirinSkill;
        public static SkillDef eisoSkill;
        // Adjacent targets the Kizuna Bond's black current jumps to on hit (total, including victim).
        const int kizunaChainTargets = 5;
        static BodyIndex sasukeBodyIndex = BodyIndex.None;

        public override string assetBundleName => "sasukeshippudenbundle";

        public override string bodyName=>"SasukeShippudenBody";

        public override string masterName=>"QuaneniaSasukeShippudenMonsterMaster";

        public override string modelPrefabName=>"mdlSasukeShippuden";
        public override string displayPrefabName => "SasukeShippudenDisplay";

        public override string survivorTokenPrefix => SASUKE_PREFIX;
        public override BodyInfo bodyInfo
        {
            get {
                BodyInfo info = new BodyInfo();
                info.bodyName = bodyName;
                info.bodyNameToken = "QUANENIA_SASUKESHIPPUDEN_NAME";
                info.subtitleNameToken = "QUANENIA_SASUKESHIPPUDEN_SUBTITLE";
                info.characterPortrait = assetBundle.LoadAsset<Texture>("texSasukeShippudenIcon");
                info.bodyColor = new Color(0.55f, 0.75f, 1f);
                info.sortPosition = 104f;
                info.crosshair = Asset.LoadCrosshair("SimpleDot");
                info.podPrefab = null;
                info.maxHealth = 120f;
                info.healthRegen = 1.5f;
                info.armor = 12f;
                info.damage = 12f;
                info.moveSpeed = 7.5f;
                info.jumpCount = 2;
                return info;
            }
        }

        public override CustomRendererInfo[] customRendererInfos
        {
            get 
            {
                return new CustomRendererInfo[]
                {
                    new CustomRendererInfo
                    {
                        childName = "SasukeShippudenBody",
                        material = Materials.LoadMaterial(assetBundle, "matSasukeShippudenBody"),
                    },
                    new CustomRendererInfo
                    {
                        childName = "SasukeShippudenEyes",
                        material = Materials.LoadMaterial(assetBundle, "matSasukeShippudenEyes"),
                    },
                    new CustomRendererInfo
                    {
                        childName = "SasukeShippudenSword",
                        material = Materials.LoadMaterial(assetBundle, "matSasukeShippudenSword"),
                    },
                    new CustomRendererInfo
                    {
                        childName = "CursedSealBody",
                        material = Materials.LoadMaterial(assetBundle, "matCursedSealBody"),
                    },
                    new CustomRendererInfo
                    {
                        childName = "CursedSealEyes",
                        material = Materials.LoadMaterial(assetBundle, "matCursedSealEyes"),
                    },
                    new CustomRendererInfo
                    {
                        childName = "SasukeSkinBody",
                        material = Materials.LoadMaterial(assetBundle, "matSasukeSkinBody"),
                    },
                    new CustomRendererInfo
                    {
                        childName = "SasukeSkinHebi",
                        material = Materials.LoadMaterial(assetBundle, "matSasukeSkinHebi"),
                    },
                    new CustomRendererInfo
                    {
                        childName = "CursedSealHebi",
                        material = Materials.LoadMaterial(assetBundle, "matCursedSealHebi"),
                    },
                };
            }
        }

        public override UnlockableDef characterUnlockableDef => null;

        public override ItemDisplaysBase itemDisplays => null;
        public override AssetBundle assetBundle { get; protected set; }

        public override GameObject bodyPrefab { get; protected set; }

        public override CharacterBody prefabCharacterBody { get; protected set; }

        public override GameObject characterModelObject { get; protected set; }

        public override CharacterModel prefabCharacterModel { get; protected set; }

        public override GameObject displayPrefab { get; protected set; }
        public override void InitializeCharacter()
        {
            base.InitializeCharacter();

            characterModelObject.transform.localScale = Vector3.one * SasukeStaticValues.modelScale;
            // The display prefab is optional, so it is only scaled if present.
            if (displayPrefab) displayPrefab.transform.localScale = Vector3.one * SasukeStaticValues.modelScale;
            StormVoice.Init(SasukeVoiceLines.resource, SasukeSfx.resource);
            SasukeDamage.Init();
            SasukeStates.Init();
            SasukeTokens.Init();
            SasukeBuffs.Init(assetBundle);
            SasukeAssets.Init(assetBundle);
            SasukeKizuna.Init(assetBundle);
            // SasukeGift is declared nowhere; its lone call stays out of the build (README).
#if SASUKE_GIFT
            SasukeGift.Init();
#endif

            // State machines are created before skills, because the skill defs name the "Weapon"
            // and "Body" machines.
            InitializeEntityStateMachines();
            InitializeSkills();
            InitializeSkins();
            InitializeCharacterMaster();
            AdditionalBodySetup();

            AddHooks();
            CursedSealTokens.Init();
            CursedSealContent.Init(assetBundle, bodyName);
            CursedSealContent.AddHooks();
            bodyPrefab.AddComponent<Forms.FormController>();
            bodyPrefab.AddComponent<CursedSealWings>();
            SasukeBoss.Init(bodyPrefab, assetBundle);
            SasukeItems.Init(assetBundle);
            Forms.OtherRow.Add(bodyPrefab, CursedSealContent.definition);
        }

        void AdditionalBodySetup()
        {
            // This runs after the 1.17 scale is set in InitializeCharacter, so the hitbox
            // compensation sees the final model scale.
            AddHitboxes();

            prefabCharacterBody.preferredInitialStateType = new SerializableEntityStateType(typeof(SasukeIntro));
            bodyPrefab.AddComponent<BladeNature>();
            bodyPrefab.AddComponent<Sheathe>();
            characterModelObject.AddComponent<BladeTrail>();
            characterModelObject.AddComponent<BladeCurrent>();
            characterModelObject.AddComponent<ModelTilt>();
            // Death uses Commando's death state in place of the template's.
            bodyPrefab.GetComponent<CharacterDeathBehavior>().deathState = new SerializableEntityStateType(typeof(EntityStates.Commando.DeathState));
            Modules.Ragdoll.Setup(characterModelObject);
            bodyPrefab.AddComponent<Components.SasukeVoice>();
            if (displayPrefab) displayPrefab.AddComponent<Components.SasukeLobbyVoice>();
            // The display prefab may be absent, and the loop skips it. Both bodies load the
            // soundbanks so lobby voice lines can play.
            foreach (GameObject target in new GameObject[] { bodyPrefab, displayPrefab })
            {
                if (!target) continue;
                target.AddComponent<RoR2.WwiseUtils.SoundbankLoader>().soundbankStrings = SasukeSounds.soundbanks;
            }
        }

        public void AddHitboxes()
        {
            // sizeScale grows the sword boxes and their forward offset only, not their height.
            const float sizeScale = 1.4f;
            Prefabs.SetupHitBoxGroup(characterModelObject, "KusanagiGroup",
                CreateHitboxTransform("KusanagiHitbox", new Vector3(0f, 1.1f, 1.3f * sizeScale), new Vector3(2.4f, 2.4f, 2.6f) * sizeScale));
            Prefabs.SetupHitBoxGroup(characterModelObject, "KusanagiWideGroup",
                CreateHitboxTransform("KusanagiWideHitbox", new Vector3(0f, 1.2f, 1.4f * sizeScale), new Vector3(3.6f, 3.0f, 3.0f) * sizeScale));
            // The thrust box is centred at 9 × 0.5 - 1 = 3.5 forward and spans from 1 behind to 8
            // ahead. It does not use sizeScale.
            const float thrustLength = 9f;
            Prefabs.SetupHitBoxGroup(characterModelObject, "ThrustGroup",
                CreateHitboxTransform("ThrustHitbox", new Vector3(0f, 1.3f, thrustLength * 0.5f - 1f), new Vector3(3.6f, 3.6f, thrustLength)));
            Prefabs.SetupHitBoxGroup(characterModelObject, "SealStrikeGroup",
                CreateHitboxTransform("SealStrikeHitbox", new Vector3(0f, 1.2f, 2.1f), new Vector3(4.6f, 3.6f, 4.4f)));
            Prefabs.SetupHitBoxGroup(characterModelObject, "SealAirGroup",
                CreateHitboxTransform("SealAirHitbox", new Vector3(0f, 0.9f, 2.0f), new Vector3(4.6f, 4.6f, 4.6f)));
            Prefabs.SetupHitBoxGroup(characterModelObject, "SealChidoriGroup",
                CreateHitboxTransform("SealChidoriHitbox", new Vector3(0f, 1.1f, 1.2f), new Vector3(3.4f, 3.0f, 3.4f)));
        }

        Transform CreateHitboxTransform(string name, Vector3 localPosition, Vector3 size)
        {
            Transform model = characterModelObject.transform;
            Transform child = new GameObject(name).transform;
            child.SetParent(model, false);

            // Find the global size needed to achieve our size.
            // Then convert it to be local. This is to make sure if the modelPrefab is scaled, our hitboxes stay the same size.
            Vector3 modelScale = model.lossyScale;
            // With the model scaled by 1.17, a 2.4 size becomes 2.4 / 1.17 ≈ 2.05 local, which
            // stays 2.4 in world space.
            child.localPosition = new Vector3(localPosition.x / modelScale.x, localPosition.y / modelScale.y, localPosition.z / modelScale.z);
            child.localScale = new Vector3(size.x / modelScale.x, size.y / modelScale.y, size.z / modelScale.z);

            return child;
        }

        public override void InitializeEntityStateMachines()
        {
            Prefabs.ClearEntityStateMachines(bodyPrefab);
            Prefabs.AddMainEntityStateMachine(bodyPrefab, "Body", typeof(SasukeShippudenMain), typeof(SpawnTeleporterState));
            Prefabs.AddEntityStateMachine(bodyPrefab, "Weapon");
        }

        public override void InitializeSkills()
        {
            // The template's skill slots are removed first, so each slot below exists only once.
            Skills.ClearGenericSkills(bodyPrefab);

            AddPassiveSkill();
            AddPrimarySkills();
            AddSecondarySkills();
            AddUtilitySkills();
            AddSpecialSkills();
        }

        void AddPassiveSkill()
        {
            SkillLocator skillLocator = bodyPrefab.GetComponent<SkillLocator>();

            skillLocator.passiveSkill = new SkillLocator.PassiveSkill
            {
                enabled = true,
                skillNameToken = "QUANENIA_SASUKESHIPPUDEN_PASSIVE_NAME",
                skillDescriptionToken = "QUANENIA_SASUKESHIPPUDEN_PASSIVE_DESCRIPTION",
                icon = assetBundle.LoadAsset<Sprite>("texSasukeShippudenPassiveIcon")
            };
        }

        void AddPrimarySkills()
        {
            Skills.CreateGenericSkillWithSkillFamily(bodyPrefab, SkillSlot.Primary, false);

            SlotSteppedSkillDef primaryKusanagiSkillDef = Skills.CreateSkillDef<SlotSteppedSkillDef>(new SkillDefInfo(
                "SasukeShippudenKusanagi",
                SASUKE_PREFIX + "PRIMARY_KUSANAGI_NAME",
                SASUKE_PREFIX + "PRIMARY_KUSANAGI_DESCRIPTION",
                assetBundle.LoadAsset<Sprite>("texSasukeShippudenPrimaryIcon"),
                new SerializableEntityStateType(typeof(SasukePrimary)),
                "Weapon",
                true));
            // The combo cycles through five steps. A step is kept only if the next swing starts
            // within 0.6 seconds.
            primaryKusanagiSkillDef.stepCount = 5;
            primaryKusanagiSkillDef.stepGraceDuration = 0.6f;

            Skills.AddPrimarySkills(bodyPrefab, primaryKusanagiSkillDef);
        }

        void AddSecondarySkills()
        {
            Skills.CreateGenericSkillWithSkillFamily(bodyPrefab, SkillSlot.Secondary, false);

            SkillDef secondaryKatonSkillDef = Skills.CreateSkillDef(new SkillDefInfo
            {
                skillName = "SasukeShippudenKaton",
                skillNameToken = SASUKE_PREFIX + "SECONDARY_KATON_NAME",
                skillDescriptionToken = SASUKE_PREFIX + "SECONDARY_KATON_DESCRIPTION",
                skillIcon = assetBundle.LoadAsset<Sprite>("texSasukeShippudenSecondaryIcon"),
                activationState = new SerializableEntityStateType(typeof(KatonSeals)),
                activationStateMachineName = "Weapon",
                interruptPriority = InterruptPriority.Skill,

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

            Skills.AddSecondarySkills(bodyPrefab, secondaryKatonSkillDef);
        }

        void AddUtilitySkills()
        {
            Skills.CreateGenericSkillWithSkillFamily(bodyPrefab, SkillSlot.Utility, false);

            SkillDef utilityChidoriSkillDef = Skills.CreateSkillDef(new SkillDefInfo
            {
                skillName = "SasukeShippudenChidori",
                skillNameToken = SASUKE_PREFIX + "UTILITY_CHIDORI_NAME",
                skillDescriptionToken = SASUKE_PREFIX + "UTILITY_CHIDORI_DESCRIPTION",
                skillIcon = assetBundle.LoadAsset<Sprite>("texSasukeShippudenUtilityIcon"),
                activationState = new SerializableEntityStateType(typeof(ChidoriGather)),
                activationStateMachineName = "Body",
                interruptPriority = InterruptPriority.Skill,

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

            SkillDef utilityMandaSkillDef = Skills.CreateSkillDef(new SkillDefInfo
            {
                skillName = "SasukeShippudenManda",
                skillNameToken = SASUKE_PREFIX + "UTILITY_MANDA_NAME",
                skillDescriptionToken = SASUKE_PREFIX + "UTILITY_MANDA_DESCRIPTION",
                skillIcon = assetBundle.LoadAsset<Sprite>("texSasukeShippudenMandaIcon"),
                activationState = new SerializableEntityStateType(typeof(KuchiyoseManda)),
                activationStateMachineName = "Body",
                interruptPriority = InterruptPriority.Skill,

                baseRechargeInterval = 6f,
                baseMaxStock = 1,

                rechargeStock = 1,
                requiredStock = 1,
                stockToConsume = 1,

                resetCooldownTimerOnUse = false,
                fullRestockOnAssign = true,
                dontAllowPastMaxStocks = false,
                mustKeyPress = true,
                beginSkillCooldownOnSkillEnd = true,

                isCombatSkill = true,
                canceledFromSprinting = false,
                cancelSprintingOnActivation = true,
                forceSprintDuringState = false
            });

            Skills.AddUtilitySkills(bodyPrefab, utilityChidoriSkillDef, utilityMandaSkillDef);
            // The first utility skill has no unlockable. Item2 gates the second one, Manda.
            Skills.AddUnlockablesToFamily(bodyPrefab.GetComponent<SkillLocator>().utility.skillFamily, null, UnlockablesOfAlternatives().Item2);
        }

        (UnlockableDef, UnlockableDef) UnlockablesOfAlternatives()
        {
            // This is called for both the utility and special families. The check keeps the
            // unlocks from being created twice.
            if (!SasukeSkillUnlocks.eiso)
            {
                SasukeSkillUnlocks.Init(
                    assetBundle.LoadAsset<Sprite>("texSasukeShippudenEisoIcon"),
                    assetBundle.LoadAsset<Sprite>("texSasukeShippudenMandaIcon"));
            }
            return (SasukeSkillUnlocks.eiso, SasukeSkillUnlocks.manda);
        }

        void AddSpecialSkills()
        {
            Skills.CreateGenericSkillWithSkillFamily(bodyPrefab, SkillSlot.Special, false);

            kirinSkill = Skills.CreateSkillDef(new SkillDefInfo
            {
                skillName = "SasukeShippudenKirin",
                skillNameToken = SASUKE_PREFIX + "SPECIAL_KIRIN_NAME",
                skillDescriptionToken = SASUKE_PREFIX + "SPECIAL_KIRIN_DESCRIPTION",
                skillIcon = assetBundle.LoadAsset<Sprite>("texSasukeShippudenSpecialIcon"),
                activationState = new SerializableEntityStateType(typeof(KirinCast)),
                activationStateMachineName = "Weapon",
                interruptPriority = InterruptPriority.PrioritySkill,

                baseRechargeInterval = 10,
                baseMaxStock = 1,

                isCombatSkill = true,
                mustKeyPress = true,
                cancelSprintingOnActivation = false
            });

            eisoSkill = Skills.CreateSkillDef(new SkillDefInfo
            {
                skillName = "SasukeShippudenEiso",
                skillNameToken = SASUKE_PREFIX + "SPECIAL_EISO_NAME",
                skillDescriptionToken = SASUKE_PREFIX + "SPECIAL_EISO_DESCRIPTION",
                skillIcon = assetBundle.LoadAsset<Sprite>("texSasukeShippudenEisoIcon"),
                activationState = new SerializableEntityStateType(typeof(ChidoriEiso)),
                activationStateMachineName = "Weapon",
                interruptPriority = InterruptPriority.PrioritySkill,

                baseRechargeInterval = 10,
                baseMaxStock = 1,

                isCombatSkill = true,
                mustKeyPress = true,
                cancelSprintingOnActivation = true
            });

            Skills.AddSpecialSkills(bodyPrefab, kirinSkill, eisoSkill);
            // The first special skill has no unlockable. Item1 gates the second one, Eiso.
            Skills.AddUnlockablesToFamily(bodyPrefab.GetComponent<SkillLocator>().special.skillFamily, null, UnlockablesOfAlternatives().Item1);
        }

        public override void InitializeSkins()
        {
            SasukeSkins.Init(prefabCharacterModel, displayPrefab, assetBundle.LoadAsset<Sprite>("texMainSkin"));
        }

        public override void InitializeCharacterMaster()
        {
            SasukeAI.Init(bodyPrefab, masterName);
        }

        private void AddHooks()
        {
            RecalculateStatsAPI.GetStatCoefficients += RecalculateStatsAPI_GetStatCoefficients;
            GlobalEventManager.onServerDamageDealt += OnServerDamageDealt;
            GroundFire.Init();
            NatureHud.Init();
        }

        public static bool IsSasuke(CharacterBody body)
        {
            // The body index is resolved lazily on first use. If the catalog can't find the body
            // yet, it stays None and the lookup is tried again on the next call.
            if (sasukeBodyIndex == BodyIndex.None && CharacterBase<SasukeShippudenSurvivor>.instance != null)
                sasukeBodyIndex = BodyCatalog.FindBodyIndex(CharacterBase<SasukeShippudenSurvivor>.instance.bodyName);
            // The None test keeps bodies with an unset index from matching while the cached index
            // is still unresolved.
            return body && body.bodyIndex != BodyIndex.None && body.bodyIndex == sasukeBodyIndex;
        }

        private static void RecalculateStatsAPI_GetStatCoefficients(CharacterBody sender, RecalculateStatsAPI.StatHookEventArgs args)
        {
            // moveSpeedReductionMultAdd divides speed by 1 plus the sum. Slowed gives 7.5 / 1.18 ≈
            // 6.36, breathing gives 7.5 / 2 = 3.75, and both give 7.5 / 2.18 ≈ 3.44.
            if (sender.HasBuff(SasukeBuffs.slowedBuff)) args.moveSpeedReductionMultAdd += 0.18f;
            if (sender.HasBuff(SasukeBuffs.breathingBuff)) args.moveSpeedReductionMultAdd += 1f;
        }

        static void OnServerDamageDealt(DamageReport report)
        {
            // Damage is handled on the server only. Hits with no Sasuke attacker or no victim body
            // are ignored.
            if (!NetworkServer.active || report == null || !IsSasuke(report.attackerBody) ||
                !report.victimBody) return;

            CharacterBody attackerBody = report.attackerBody;
            DamageInfo info = report.damageInfo;
            // Self-damage is ignored, so it can't build heat or start chains.
            if (attackerBody == report.victimBody || info == null) return;

            // Damage-over-time ticks neither heat, chain nor feed the bond.
            bool isDot = (info.damageType.damageType & DamageType.DoT) != 0;

            // Burn and stronger-burn ticks add a flat 0.2 heat each. This branch is checked before
            // the isDot filter, so these ticks still heat while other damage-over-time does not.
            if (report.dotType == DotController.DotIndex.Burn || report.dotType == DotController.DotIndex.StrongerBurn)
            {
                Heat.Add(attackerBody, SasukeStaticValues.heatPerBurnTick);
            }
            else if (!isDot && (SasukeDamage.IsFire(info)
                || (Heats(info) && (Burning(report.victimBody)
                    || SasukeKizuna.BlackFlames(attackerBody, report.victimBody)))))
            {
                // Heat grows by the hit's proc coefficient, so a 1.0 hit adds 1 and a 0.3 chain
                // jump adds 0.3. Fire hits always heat; other primary, secondary or utility hits
                // heat only on a burning victim or where BlackFlames holds.
                Heat.Add(attackerBody, info.procCoefficient);
            }

            DamageSource source = info.damageType.damageSource;

            // Eiso current hits are left out of the two-target chain.
            if (!isDot && SasukeDamage.IsCurrent(info) && !SasukeDamage.IsEiso(info))
            {
                // With 2 targets the orb reaches its first pick plus at most one bounce. The
                // victim itself is never picked.
                Chain(attackerBody, report.victim, info.crit, SasukeStaticValues.chainTargets, source);
            }

            if (!isDot && SasukeDamage.IsKizunaCurrent(info))
            {
                // Kizuna current chains with a wider count than plain current, and it still fires
                // for Eiso hits.
                Chain(attackerBody, report.victim, info.crit, SasukeShippudenSurvivor.kizunaChainTargets, source);
            }

            if (!isDot)
            {
                SasukeKizuna.OnHit(report);
            }

            // Only primary hits that kill, and whose knockback force is 800 (within 1 unit), get
            // an extra 2000-unit push along the same direction. The match is by force size, so
            // changing the primary's force turns this off.
            if (!report.victim.alive && (info.damageType.damageSource & DamageSource.Primary) != 0
                && Mathf.Abs(info.force.magnitude - SasukeStaticValues.kusanagiFinisherForce) < 1f)
            {
                report.victim.TakeDamageForce(info.force.normalized * SasukeStaticValues.kusanagiFinisherKillForce, true, false);
            }
        }

        static bool Heats(DamageInfo damageInfo)
        {
            // Special-slot and unsourced damage never count here, so they can't build heat through
            // a burning victim.
            return (damageInfo.damageType.damageSource & (DamageSource.Primary | DamageSource.Secondary | DamageSource.Utility)) != DamageSource.NoneSpecified;
        }

        internal static bool Burning(CharacterBody victim)
        {
            // Both the plain and the stronger burn count as burning.
            return victim.HasBuff(RoR2Content.Buffs.OnFire) || victim.HasBuff(DLC1Content.Buffs.StrongerBurn);
        }

        static void Chain(CharacterBody attacker, HealthComponent victim, bool crit, int targets, DamageSource source)
        {
            if (!victim || !OrbManager.instance) return;

            // The chain keeps the triggering hit's skill slot. Its own damage comes back through
            // OnServerDamageDealt and can pass the Heats check again.
            DamageTypeCombo damageType = DamageType.Generic;
            damageType.damageSource = source;
            LightningOrb orb = new LightningOrb
            {
                origin = victim.body ? victim.body.corePosition : victim.transform.position,
                damageValue = attacker.damage * SasukeStaticValues.chainDamageCoefficient,
                isCrit = crit,
                bouncesRemaining = targets - 1,
                teamIndex = attacker.teamComponent ? attacker.teamComponent.teamIndex : TeamIndex.None,
                attacker = attacker.gameObject,
                procCoefficient = SasukeStaticValues.chainProcCoefficient,
                lightningType = LightningOrb.LightningType.Ukulele,
                damageColorIndex = DamageColorIndex.Bleed,
                range = SasukeStaticValues.chainRange,
                damageType = damageType
            };
            // The victim is seeded as already bounced, so the first pick and every bounce skip it.
            orb.bouncedObjects = new List<HealthComponent> { victim };
            // If no enemy is within the 15 range, no orb is sent and the chain deals nothing.
            HurtBox target = orb.PickNextTarget(orb.origin);
            if (!target) return;
            orb.target = target;
            OrbManager.instance.AddOrb(orb);
        }
    }
}
