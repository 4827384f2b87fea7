using System.Linq;
using R2API;
using RoR2;
using UnityEngine;
using UnityEngine.Rendering;

namespace SasukeShippudenMod.Modules.Characters
{
    /// <summary>
    /// A character the mod adds: its names, its asset bundle, and the body and model built from
    /// them. The subclass says what the character is; InitializeCharacter builds it.
    /// </summary>
    public abstract class CharacterBase<T> where T : CharacterBase<T>
    {
        // The one character of this kind, set by Initialize.
        public static T instance;

        public abstract string assetBundleName { get; }

        public abstract string bodyName { get; }

        public abstract string modelPrefabName { get; }

        public abstract BodyInfo bodyInfo { get; }

        public abstract CustomRendererInfo[] customRendererInfos { get; }

        public abstract ItemDisplaysBase itemDisplays { get; }

        public abstract AssetBundle assetBundle { get; protected set; }

        public abstract GameObject bodyPrefab { get; protected set; }

        public abstract CharacterBody prefabCharacterBody { get; protected set; }

        public abstract GameObject characterModelObject { get; protected set; }

        public abstract CharacterModel prefabCharacterModel { get; protected set; }

        // customRendererInfos, read once: each read loads and converts its materials again.
        protected CustomRendererInfo[] rendererInfos;

        /// <summary>
        /// The plug-in's entry, called once from its Awake.
        /// </summary>
        public void Initialize()
        {
            instance = this as T;
            InitializeCharacter();
        }

        /// <summary>
        /// Loads the bundle and builds the body with its model. The subclass's override calls
        /// this first and then runs the Initialize methods below itself, each once.
        /// </summary>
        public virtual void InitializeCharacter()
        {
            assetBundle = Asset.LoadAssetBundle(assetBundleName);

            // bodyInfo reads the bundle, so it is built once the bundle is loaded.
            CreateBodyPrefab(bodyInfo);
            CreateModel();
            rendererInfos = customRendererInfos;
            prefabCharacterModel = SetupCharacterModel(characterModelObject, prefabCharacterBody, rendererInfos);
            SetupHurtBox();

            Content.AddCharacterBodyPrefab(bodyPrefab);
        }

        public abstract void InitializeEntityStateMachines();

        public abstract void InitializeSkills();

        public abstract void InitializeSkins();

        public abstract void InitializeCharacterMaster();

        void CreateBodyPrefab(BodyInfo info)
        {
            // A game survivor's body is the template: it brings every component a body needs
            // (motor, health, state machines, skills, model base). Its stats are replaced below.
            GameObject template = LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody");
            bodyPrefab = PrefabAPI.InstantiateClone(template, info.bodyName);
            prefabCharacterBody = bodyPrefab.GetComponent<CharacterBody>();

            prefabCharacterBody.baseNameToken = info.bodyNameToken;
            prefabCharacterBody.subtitleNameToken = info.subtitleNameToken;
            prefabCharacterBody.portraitIcon = info.characterPortrait;
            prefabCharacterBody.bodyColor = info.bodyColor;
            prefabCharacterBody._defaultCrosshairPrefab = info.crosshair;
            // No pod prefab means he starts the stage without a drop pod.
            prefabCharacterBody.preferredPodPrefab = info.podPrefab;

            // Each level adds 30% of the base health and 20% of the base regen and damage, as for
            // the game's own survivors.
            prefabCharacterBody.baseMaxHealth = info.maxHealth;
            prefabCharacterBody.levelMaxHealth = info.maxHealth * 0.3f;
            prefabCharacterBody.baseRegen = info.healthRegen;
            prefabCharacterBody.levelRegen = info.healthRegen * 0.2f;
            prefabCharacterBody.baseArmor = info.armor;
            prefabCharacterBody.levelArmor = 0f;
            prefabCharacterBody.baseDamage = info.damage;
            prefabCharacterBody.levelDamage = info.damage * 0.2f;
            prefabCharacterBody.baseMoveSpeed = info.moveSpeed;
            prefabCharacterBody.levelMoveSpeed = 0f;
            prefabCharacterBody.baseJumpCount = info.jumpCount;
        }

        void CreateModel()
        {
            // The template's model goes; the bundle's model takes its place under the model
            // base, which the body turns to face where it aims.
            ModelLocator modelLocator = bodyPrefab.GetComponent<ModelLocator>();
            Transform modelBase = modelLocator.modelBaseTransform;
            Object.DestroyImmediate(modelLocator.modelTransform.gameObject);

            characterModelObject = Object.Instantiate(assetBundle.LoadAsset<GameObject>(modelPrefabName), modelBase, false);
            characterModelObject.name = modelPrefabName;
            modelLocator.modelTransform = characterModelObject.transform;

            bodyPrefab.GetComponent<CharacterDirection>().modelAnimator = characterModelObject.GetComponent<Animator>();
        }

        /// <summary>
        /// Gives the model a CharacterModel that draws each named child with its material. The
        /// display prefab, which has no body, passes null.
        /// </summary>
        protected static CharacterModel SetupCharacterModel(GameObject model, CharacterBody body, CustomRendererInfo[] infos)
        {
            ChildLocator childLocator = model.GetComponent<ChildLocator>();
            CharacterModel characterModel = model.AddComponent<CharacterModel>();
            characterModel.body = body;
            characterModel.autoPopulateLightInfos = true;
            characterModel.baseRendererInfos = infos.Select(info => new CharacterModel.RendererInfo
            {
                renderer = childLocator.FindChild(info.childName).GetComponent<Renderer>(),
                defaultMaterial = info.material,
                defaultShadowCastingMode = ShadowCastingMode.On
            }).ToArray();
            return characterModel;
        }

        void SetupHurtBox()
        {
            // The model's MainHurtbox child is where the body is struck: the one box of its
            // group, and the one aimed at. The bundle's model brings its capsule; a bare child
            // gets a default one.
            GameObject hurtBoxObject = characterModelObject.GetComponent<ChildLocator>().FindChild("MainHurtbox").gameObject;
            if (!hurtBoxObject.GetComponent<Collider>()) hurtBoxObject.AddComponent<CapsuleCollider>();
            hurtBoxObject.layer = LayerIndex.entityPrecise.intVal;

            HurtBoxGroup group = characterModelObject.AddComponent<HurtBoxGroup>();
            HurtBox hurtBox = hurtBoxObject.AddComponent<HurtBox>();
            hurtBox.healthComponent = prefabCharacterBody.GetComponent<HealthComponent>();
            hurtBox.hurtBoxGroup = group;
            hurtBox.indexInGroup = 0;
            hurtBox.isBullseye = true;
            hurtBox.damageModifier = HurtBox.DamageModifier.Normal;

            group.hurtBoxes = new[] { hurtBox };
            group.mainHurtBox = hurtBox;
            group.bullseyeCount = 1;
        }
    }
}
