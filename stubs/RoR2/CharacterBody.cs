// Stand-in for the game (RoR2)'s RoR2.CharacterBody: the members the mod calls, not the real library.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.Rendering;
using UnityEngine.ResourceManagement.AsyncOperations;
using TMPro;
using RoR2;
using RoR2.Skills;
using RoR2.Projectile;
using RoR2.Audio;
using RoR2.CharacterAI;
using RoR2.Orbs;
using RoR2.Achievements;
using RoR2.UI;
using RoR2.ExpansionManagement;
using EntityStates;
using KinematicCharacterController;
using R2API;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using DotIndex = RoR2.DotController.DotIndex;

namespace RoR2
{
    public partial class CharacterBody : global::UnityEngine.Networking.NetworkBehaviour
    {
        public void AddBuff(BuffDef buffDef) { }
        public T AddItemBehavior<T>(int stack) => default;
        public void AddTimedBuff(BuffDef buffDef, float duration) { }
        public void AddTimedBuffAuthority(BuffIndex buffType, float duration) { }
        public void ClearTimedBuffs(BuffDef buffDef) { }
        public event Action<GenericSkill> onSkillActivatedServer;
        public float baseArmor;
        public float baseDamage;
        public int baseJumpCount;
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
        public float sprintingSpeedMultiplier;
        public string subtitleNameToken;
        public int GetBuffCount(BuffDef buffDef) => default;
        public string GetDisplayName() => default;
        public bool HasBuff(BuffDef buffDef) => default;
        public Vector3 aimOrigin { get; set; }
        public BodyIndex bodyIndex { get; set; }
        public CharacterMotor characterMotor { get; set; }
        public Vector3 corePosition { get; set; }
        public float damage { get; set; }
        public Vector3 footPosition { get; set; }
        public bool hasEffectiveAuthority { get; set; }
        public HealthComponent healthComponent { get; set; }
        public InputBankTest inputBank { get; set; }
        public Inventory inventory { get; set; }
        public bool isBoss { get; set; }
        public bool isElite { get; set; }
        public bool isPlayerControlled { get; set; }
        public bool isSprinting { get; set; }
        public HurtBox mainHurtBox { get; set; }
        public CharacterMaster master { get; set; }
        public ModelLocator modelLocator { get; set; }
        public float moveSpeed { get; set; }
        public float radius { get; set; }
        public bool shouldAim { get; set; }
        public SkillLocator skillLocator { get; set; }
        public uint skinIndex { get; set; }
        public TeamComponent teamComponent { get; set; }
        public void RemoveBuff(BuffDef buffDef) { }
        public bool RollCrit() => default;
        public void SetBuffCount(BuffIndex buffType, int newCount) { }
        public static ReadOnlyCollection<CharacterBody> readOnlyInstancesList { get; set; }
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
