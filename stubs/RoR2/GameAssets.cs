// Stand-in for the game's own asset files (the assets LegacyResourcesAPI and Addressables load by path), not the real game.
using System.Collections.Generic;
using EntityStates;
using KinematicCharacterController;
using RoR2.CharacterAI;
using RoR2.Projectile;
using RoR2.Skills;
using UnityEngine;
using Object = UnityEngine.Object;

namespace RoR2
{
    /// <summary>
    /// Serves each game asset asked for by path as a plain object of its kind, made on the first
    /// load and the same object afterwards. The kind comes from the path: a material (with a
    /// blank shader) or a blank shader, as the type asked for says; a body
    /// ("CharacterBodies/…", "…Body") with the usual body components (a wisp flies; the Stone Titan "TitanBody" and
    /// the False Son "FalseSonBossBody" are champions, and the False Son dies through his
    /// SkyJumpDeathState, as on the game's last stage); a master ("…Master") with
    /// CharacterMaster and BaseAI driving the matching body; a projectile ("…Projectile…",
    /// "…Fireball…") with the usual projectile components; any other prefab is an effect. Other
    /// kinds of asset are not served (null). Prefabs are World prefabs: they get no messages.
    /// </summary>
    internal static class GameAssets
    {
        private static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        private static readonly List<GameObject> bodies = new List<GameObject>();
        private static readonly List<GameObject> masters = new List<GameObject>();

        internal static GameObject[] LoadedBodies() => bodies.ToArray();

        internal static GameObject[] LoadedMasters() => masters.ToArray();

        internal static T Load<T>(string path)
        {
            Object asset = Load(path, typeof(T));
            return asset is T typed ? typed : default;
        }

        internal static Object Load(string path, System.Type type)
        {
            if (string.IsNullOrEmpty(path)) return null;
            if (loaded.TryGetValue(path, out Object asset) && asset) return asset;
            string name = System.IO.Path.GetFileNameWithoutExtension(path);
            if (type == typeof(Material)) asset = new Material();
            else if (type == typeof(Shader)) asset = new Shader();
            else if (type == typeof(GameObject)) asset = Prefab(path, name);
            else return null;
            asset.name = name;
            loaded[path] = asset;
            return asset;
        }

        private static GameObject Prefab(string path, string name)
        {
            if (path.Contains("CharacterBodies/") || name.EndsWith("Body")) return Body(name);
            if (path.Contains("CharacterMasters/") || name.EndsWith("Master")) return Master(name);
            if (name.Contains("Projectile") || name.Contains("Fireball")) return Projectile(name);
            return Effect(name);
        }

        // An asset, as the world's prefabs are: it and its children never get messages.
        private static GameObject NewPrefab(string name)
        {
            return World.CreatePrefab(name);
        }

        // A body as the game's are built: stats, health, team, inputs, its capsule on the body
        // layer, motor (a rigidbody for the wisps, which fly) and direction, a model under its
        // model base with a hurtbox, the "Body" and "Weapon" machines, four skill slots, death and
        // stun handling. Bodies loaded after the catalogs are built join BodyCatalog.
        private static GameObject Body(string name)
        {
            GameObject root = NewPrefab(name);

            CharacterBody body = root.AddComponent<CharacterBody>();
            string shortName = name.EndsWith("Body") ? name.Substring(0, name.Length - 4) : name;
            body.baseNameToken = shortName.ToUpperInvariant() + "_BODY_NAME";
            body.baseMaxHealth = 100f;
            body.levelMaxHealth = 30f;
            body.baseRegen = 1f;
            body.levelRegen = 0.2f;
            body.baseDamage = 12f;
            body.levelDamage = 2.4f;
            body.baseMoveSpeed = 7f;
            body.baseJumpCount = 1;

            HealthComponent health = root.AddComponent<HealthComponent>();
            health.body = body;
            root.AddComponent<TeamComponent>();
            root.AddComponent<InputBankTest>();
            CapsuleCollider capsule = root.AddComponent<CapsuleCollider>();
            root.layer = LayerIndex.body.intVal;
            if (name.Contains("Wisp"))
            {
                capsule.radius = 0.5f;
                capsule.height = 1f;
                root.AddComponent<Rigidbody>();
            }
            else
            {
                KinematicCharacterMotor motor = root.AddComponent<KinematicCharacterMotor>();
                motor.Capsule = capsule;
                motor.SetCapsuleDimensions(0.5f, 1.82f, 0f);
                root.AddComponent<CharacterMotor>();
            }
            root.AddComponent<CharacterDirection>();

            GameObject modelBase = new GameObject("ModelBase");
            modelBase.transform.SetParent(root.transform, false);
            GameObject model = new GameObject("mdl" + shortName);
            model.transform.SetParent(modelBase.transform, false);
            model.AddComponent<Animator>();
            model.AddComponent<CharacterModel>().body = body;
            ChildLocator childLocator = model.AddComponent<ChildLocator>();
            HurtBoxGroup hurtBoxGroup = model.AddComponent<HurtBoxGroup>();
            HurtBox hurtBox = childLocator.FindChild("MainHurtbox").gameObject.AddComponent<HurtBox>();
            // A capsule on the entityPrecise layer, so the mod's own physics queries find the body too.
            hurtBox.gameObject.AddComponent<CapsuleCollider>();
            hurtBox.gameObject.layer = LayerIndex.entityPrecise.intVal;
            hurtBox.healthComponent = health;
            hurtBox.hurtBoxGroup = hurtBoxGroup;
            hurtBox.isBullseye = true;
            hurtBoxGroup.hurtBoxes = new[] { hurtBox };
            hurtBoxGroup.mainHurtBox = hurtBox;
            hurtBoxGroup.bullseyeCount = 1;
            ModelLocator modelLocator = root.AddComponent<ModelLocator>();
            modelLocator.modelBaseTransform = modelBase.transform;
            modelLocator.modelTransform = model.transform;

            EntityStateMachine bodyMachine = root.AddComponent<EntityStateMachine>();
            bodyMachine.customName = "Body";
            bodyMachine.initialStateType = new SerializableEntityStateType(typeof(GenericCharacterMain));
            bodyMachine.mainStateType = new SerializableEntityStateType(typeof(GenericCharacterMain));
            EntityStateMachine weaponMachine = root.AddComponent<EntityStateMachine>();
            weaponMachine.customName = "Weapon";
            weaponMachine.initialStateType = new SerializableEntityStateType(typeof(Idle));
            weaponMachine.mainStateType = new SerializableEntityStateType(typeof(Idle));
            root.AddComponent<NetworkStateMachine>().stateMachines = new[] { bodyMachine, weaponMachine };

            SkillLocator skillLocator = root.AddComponent<SkillLocator>();
            skillLocator.primary = Skill(root, name + "Primary");
            skillLocator.secondary = Skill(root, name + "Secondary");
            skillLocator.utility = Skill(root, name + "Utility");
            skillLocator.special = Skill(root, name + "Special");

            CharacterDeathBehavior death = root.AddComponent<CharacterDeathBehavior>();
            death.deathStateMachine = bodyMachine;
            death.deathState = new SerializableEntityStateType(typeof(EntityStates.Commando.DeathState));
            body.isChampion = name == "TitanBody" || name == "FalseSonBossBody";
            if (name == "FalseSonBossBody") death.deathState = new SerializableEntityStateType(typeof(EntityStates.FalseSonBoss.SkyJumpDeathState));
            death.idleStateMachine = new[] { weaponMachine };

            SetStateOnHurt setStateOnHurt = root.AddComponent<SetStateOnHurt>();
            setStateOnHurt.targetStateMachine = bodyMachine;
            setStateOnHurt.idleStateMachine = new[] { weaponMachine };
            setStateOnHurt.canBeStunned = true;
            setStateOnHurt.canBeHitStunned = true;
            setStateOnHurt.canBeFrozen = true;

            bodies.Add(root);
            if (ContentManagement.ContentManager.allLoadedContentPacks.Length > 0) BodyCatalog.Add(root);
            return root;
        }

        // An empty slot: its family has no variants.
        private static GenericSkill Skill(GameObject root, string skillName)
        {
            GenericSkill skill = root.AddComponent<GenericSkill>();
            skill.skillName = skillName;
            SkillFamily family = ScriptableObject.CreateInstance<SkillFamily>();
            family.name = skillName + "Family";
            skill._skillFamily = family;
            return skill;
        }

        // "CommandoMonsterMaster" drives "CommandoBody".
        private static GameObject Master(string name)
        {
            GameObject root = NewPrefab(name);
            string bodyName = name.Replace("MonsterMaster", "").Replace("Master", "") + "Body";
            CharacterMaster master = root.AddComponent<CharacterMaster>();
            master.bodyPrefab = Load<GameObject>("Prefabs/CharacterBodies/" + bodyName);
            master.teamIndex = TeamIndex.Monster;
            root.AddComponent<Inventory>();
            root.AddComponent<MinionOwnership>();
            root.AddComponent<BaseAI>();
            masters.Add(root);
            if (ContentManagement.ContentManager.allLoadedContentPacks.Length > 0) MasterCatalog.Add(root);
            return root;
        }

        private static GameObject Projectile(string name)
        {
            GameObject root = NewPrefab(name);
            root.AddComponent<ProjectileController>();
            root.AddComponent<TeamFilter>();
            root.AddComponent<ProjectileDamage>();
            ProjectileSimple simple = root.AddComponent<ProjectileSimple>();
            simple.desiredForwardSpeed = 60f;
            simple.lifetime = 5f;
            ProjectileImpactExplosion explosion = root.AddComponent<ProjectileImpactExplosion>();
            explosion.blastRadius = 5f;
            explosion.blastDamageCoefficient = 1f;
            explosion.blastProcCoefficient = 1f;
            explosion.lifetime = 5f;
            root.AddComponent<SphereCollider>().radius = 0.5f;
            root.AddComponent<Rigidbody>();
            return root;
        }

        private static GameObject Effect(string name)
        {
            GameObject root = NewPrefab(name);
            root.AddComponent<EffectComponent>();
            return root;
        }
    }
}
