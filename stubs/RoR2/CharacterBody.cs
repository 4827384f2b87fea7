// Stand-in for the game (RoR2)'s RoR2.CharacterBody: the members the mod calls, not the real library.
// baseCrit and RecalculateStats the tests also use, to rule out crits; maxHealth and armor they read to check stats.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;
using UnityEngine.Networking;
using RoR2;
using EntityStates;
using R2API;
using Object = UnityEngine.Object;

namespace RoR2
{
    /// <summary>
    /// A character: its stats come from the base and per-level fields, changed by R2API's
    /// GetStatCoefficients each time RecalculateStats runs (at Awake and Start, and on the fixed
    /// step after a buff, item or sprint change). Buffs are counted by BuffIndex (a def
    /// BuffCatalog has not indexed is ignored); timed buffs count down on the fixed step. The
    /// body's parts are found on its own object. Nothing levels a body up here, nor changes its
    /// attack speed, acceleration or jump power.
    /// </summary>
    public partial class CharacterBody : global::UnityEngine.Networking.NetworkBehaviour
    {
        private static readonly List<CharacterBody> instancesList = new List<CharacterBody>();
        private static readonly ReadOnlyCollection<CharacterBody> instancesView = new ReadOnlyCollection<CharacterBody>(instancesList);

        // Every enabled body in the world, in the order they were enabled.
        public static ReadOnlyCollection<CharacterBody> readOnlyInstancesList => instancesView;

        public event Action<GenericSkill> onSkillActivatedServer;

        public float baseArmor;
        public float baseCrit = 1f;
        public float baseDamage;
        public int baseJumpCount = 1;
        public float baseMaxHealth;
        public float baseMoveSpeed;
        public string baseNameToken;
        public float baseRegen;
        public BodyFlags bodyFlags;
        public HullClassification hullClassification;
        public bool isChampion;
        public float levelArmor;
        public float levelDamage;
        public float levelMaxHealth;
        public float levelMoveSpeed;
        public float levelRegen;
        public SerializableEntityStateType preferredInitialStateType;
        public GameObject preferredPodPrefab;
        public float sprintingSpeedMultiplier = 1.45f;
        public string subtitleNameToken;

        private readonly float level = 1f;

        // The stats RecalculateStats writes.
        public float maxHealth { get; set; }
        public float damage { get; set; }
        internal float attackSpeed { get; } = 1f;
        private float crit;
        public float armor { get; set; }
        public float moveSpeed { get; set; }
        internal float acceleration { get; } = 80f;
        public int maxJumpCount { get; set; } = 1;
        internal float jumpPower { get; } = 15f;

        private readonly Dictionary<BuffIndex, int> buffs = new Dictionary<BuffIndex, int>();
        private readonly List<TimedBuff> timedBuffs = new List<TimedBuff>();
        private bool statsDirty = true;
        private bool statsDone;
        private bool sprinting;
        private bool playerControlled;
        private Inventory inventoryField;
        private HealthComponent healthField;
        private TeamComponent teamField;
        private SkillLocator skillField;
        private InputBankTest inputField;
        private CharacterMotor motorField;
        private ModelLocator modelField;

        private class TimedBuff
        {
            public BuffIndex buffIndex;
            public float timer;
        }

        public BodyIndex bodyIndex { get; set; } = BodyIndex.None;
        public uint skinIndex { get; set; }
        public CharacterMaster master { get; set; }
        public bool isBoss { get; set; }
        public bool isElite { get; set; }
        public bool shouldAim { get; set; }
        // The local player hosts, so every body is simulated here.
        public bool hasEffectiveAuthority => true;

        // True for a body a player's master drives; the host may also set it directly.
        public bool isPlayerControlled
        {
            get => playerControlled || (master && master.playerCharacterMasterController);
            set => playerControlled = value;
        }

        public bool isSprinting
        {
            get => sprinting;
            set
            {
                if (sprinting == value) return;
                sprinting = value;
                statsDirty = true;
            }
        }

        // Set by whoever spawns the body; otherwise the master's, or one on the body itself.
        public Inventory inventory
        {
            get
            {
                if (!inventoryField) inventoryField = master ? master.GetComponent<Inventory>() : GetComponent<Inventory>();
                return inventoryField ? inventoryField : null;
            }
            set => inventoryField = value;
        }

        public HealthComponent healthComponent { get => Part(ref healthField); set => healthField = value; }
        public TeamComponent teamComponent { get => Part(ref teamField); set => teamField = value; }
        public SkillLocator skillLocator { get => Part(ref skillField); set => skillField = value; }
        public InputBankTest inputBank { get => Part(ref inputField); set => inputField = value; }
        public CharacterMotor characterMotor { get => Part(ref motorField); set => motorField = value; }
        public ModelLocator modelLocator { get => Part(ref modelField); set => modelField = value; }

        // The first hurtbox of the model's group, else any hurtbox under the body.
        public HurtBox mainHurtBox
        {
            get
            {
                Transform model = modelLocator ? modelLocator.modelTransform : null;
                HurtBoxGroup group = model ? model.GetComponent<HurtBoxGroup>() : null;
                if (group && group.mainHurtBox) return group.mainHurtBox;
                if (group && group.hurtBoxes != null && group.hurtBoxes.Length > 0 && group.hurtBoxes[0]) return group.hurtBoxes[0];
                HurtBox any = GetComponentInChildren<HurtBox>();
                return any ? any : null;
            }
        }

        // The body's transform is the middle of its capsule.
        public Vector3 corePosition => transform.position;

        public Vector3 footPosition
        {
            get
            {
                Vector3 position = transform.position;
                CharacterMotor motor = characterMotor;
                if (motor) position.y -= motor.capsuleHeight * 0.5f;
                return position;
            }
        }

        // Aim rays start at the body's own position.
        public Vector3 aimOrigin => transform.position;

        public float radius
        {
            get
            {
                CharacterMotor motor = characterMotor;
                return motor ? motor.capsuleRadius : 1f;
            }
        }

        private T Part<T>(ref T field) where T : Component
        {
            if (!field) field = GetComponent<T>();
            return field ? field : null;
        }

        // Stats are worked out at once too, so a body is alive from the moment it is made.
        private void Awake()
        {
            HealthComponent health = healthComponent;
            if (health && !health.body) health.body = this;
            RecalculateStats();
        }

        private void OnEnable()
        {
            if (!instancesList.Contains(this)) instancesList.Add(this);
        }

        private void OnDisable()
        {
            instancesList.Remove(this);
        }

        private void Start()
        {
            RecalculateStats();
            if (inventory) InventoryChanged();
        }

        private void FixedUpdate()
        {
            float dt = Time.fixedDeltaTime;
            for (int i = timedBuffs.Count - 1; i >= 0; i--)
            {
                TimedBuff timed = timedBuffs[i];
                timed.timer -= dt;
                if (timed.timer > 0f) continue;
                timedBuffs.RemoveAt(i);
                RemoveBuff(timed.buffIndex);
            }
            if (statsDirty) RecalculateStats();
        }

        /// <summary>
        /// Stats from the base and level fields, then the R2API coefficients: damage
        /// ×(1 + damageMultAdd), move speed ×(1 + moveSpeedMultAdd) / (1 + moveSpeedReductionMultAdd)
        /// and the sprint multiplier, armor + armorAdd, jumps + jumpCountAdd. The first run with a
        /// max health fills health; later, a larger max health raises a living body's health by the
        /// difference.
        /// </summary>
        public void RecalculateStats()
        {
            statsDirty = false;
            var args = new R2API.RecalculateStatsAPI.StatHookEventArgs();
            R2API.RecalculateStatsAPI.Collect(this, args);
            float levels = level - 1f;
            float oldMaxHealth = maxHealth;
            maxHealth = baseMaxHealth + levelMaxHealth * levels;
            damage = (baseDamage + levelDamage * levels) * (1f + args.damageMultAdd);
            crit = baseCrit;
            armor = baseArmor + levelArmor * levels + args.armorAdd;
            moveSpeed = (baseMoveSpeed + levelMoveSpeed * levels) * (1f + args.moveSpeedMultAdd) / (1f + args.moveSpeedReductionMultAdd);
            if (isSprinting) moveSpeed *= sprintingSpeedMultiplier;
            maxJumpCount = baseJumpCount + args.jumpCountAdd;

            HealthComponent health = healthComponent;
            if (!health) return;
            if (!statsDone)
            {
                health.health = maxHealth;
                statsDone = maxHealth > 0f;
            }
            else if (maxHealth > oldMaxHealth && health.alive)
            {
                health.health += maxHealth - oldMaxHealth;
            }
            health.health = Mathf.Min(health.health, maxHealth);
        }

        public string GetDisplayName() => Language.GetString(baseNameToken);

        // A crit with the body's crit chance, in percent.
        public bool RollCrit() => Util.CheckRoll(crit, master);

        // The game calls this when one of the body's skills fires.
        internal void OnSkillActivated(GenericSkill skill)
        {
            onSkillActivatedServer?.Invoke(skill);
        }

        public void AddBuff(BuffDef buffDef)
        {
            if (buffDef) AddBuff(buffDef.buffIndex);
        }

        private void AddBuff(BuffIndex buffType)
        {
            SetBuffCount(buffType, GetBuffCount(buffType) + 1);
        }

        public void RemoveBuff(BuffDef buffDef)
        {
            if (buffDef) RemoveBuff(buffDef.buffIndex);
        }

        private void RemoveBuff(BuffIndex buffType)
        {
            SetBuffCount(buffType, GetBuffCount(buffType) - 1);
        }

        public void SetBuffCount(BuffIndex buffType, int newCount)
        {
            if (buffType == BuffIndex.None) return;
            newCount = Math.Max(0, newCount);
            if (GetBuffCount(buffType) == newCount) return;
            if (newCount == 0) buffs.Remove(buffType);
            else buffs[buffType] = newCount;
            statsDirty = true;
        }

        public int GetBuffCount(BuffDef buffDef) => buffDef ? GetBuffCount(buffDef.buffIndex) : 0;

        public int GetBuffCount(BuffIndex buffType) => buffs.TryGetValue(buffType, out int count) ? count : 0;

        public bool HasBuff(BuffDef buffDef) => GetBuffCount(buffDef) > 0;

        // A buff that does not stack, already running on a timer, has the timer raised to the new
        // duration instead; a stacking buff gets one more timed stack.
        public void AddTimedBuff(BuffDef buffDef, float duration)
        {
            if (!buffDef || buffDef.buffIndex == BuffIndex.None) return;
            if (!buffDef.canStack)
            {
                foreach (TimedBuff timed in timedBuffs)
                {
                    if (timed.buffIndex != buffDef.buffIndex) continue;
                    timed.timer = Mathf.Max(timed.timer, duration);
                    return;
                }
            }
            timedBuffs.Add(new TimedBuff { buffIndex = buffDef.buffIndex, timer = duration });
            AddBuff(buffDef.buffIndex);
        }

        private void AddTimedBuff(BuffIndex buffType, float duration)
        {
            AddTimedBuff(BuffCatalog.GetBuffDef(buffType), duration);
        }

        public void AddTimedBuffAuthority(BuffIndex buffType, float duration)
        {
            AddTimedBuff(buffType, duration);
        }

        // Ends every timer of the buff, taking off the stacks they gave.
        public void ClearTimedBuffs(BuffDef buffDef)
        {
            if (!buffDef) return;
            for (int i = timedBuffs.Count - 1; i >= 0; i--)
            {
                if (timedBuffs[i].buffIndex != buffDef.buffIndex) continue;
                timedBuffs.RemoveAt(i);
                RemoveBuff(buffDef.buffIndex);
            }
        }

        // A count of 0 or less takes the behaviour off.
        public T AddItemBehavior<T>(int stack) where T : ItemBehavior
        {
            T behavior = GetComponent<T>();
            if (stack > 0)
            {
                if (!behavior)
                {
                    behavior = gameObject.AddComponent<T>();
                    behavior.body = this;
                }
                behavior.stack = stack;
                return behavior;
            }
            if (behavior) Object.Destroy(behavior);
            return null;
        }

        // Inventory changes reach the body here: stats are redone on the next fixed step.
        internal void InventoryChanged()
        {
            statsDirty = true;
            OnInventoryChanged();
        }

        [global::System.Flags] public enum BodyFlags
        {
            IgnoreFallDamage = 1,
            ImmuneToExecutes = 2,
        }

        public partial class ItemBehavior : global::UnityEngine.MonoBehaviour
        {
            public CharacterBody body;
            public int stack;
        }
    }
}
