// Stand-in for the game's EntityStates's EntityStates.EntityState: the members the mod calls, not the real library.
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

namespace EntityStates
{
    public partial class EntityState
    {
        public EntityStateMachine outer;
        public virtual void FixedUpdate() { }
        public AimAnimator GetAimAnimator() => default;
        public T GetComponent<T>() => default;
        public virtual InterruptPriority GetMinimumInterruptPriority() => default;
        public Animator GetModelAnimator() => default;
        public ChildLocator GetModelChildLocator() => default;
        public Transform GetModelTransform() => default;
        public virtual void OnDeserialize(NetworkReader reader) { }
        public virtual void OnExit() { }
        public virtual void OnSerialize(NetworkWriter writer) { }
        public void PlayAnimation(string layerName, string animationStateName, string playbackRateParam, float duration, float transition = default) { }
        public void PlayCrossfade(string layerName, string animationStateName, float crossfadeDuration) { }
        public void PlayCrossfade(string layerName, string animationStateName, string playbackRateParam, float duration, float crossfadeDuration) { }
        public float age { get; set; }
        public CharacterBody characterBody { get; set; }
        public CharacterDirection characterDirection { get; set; }
        public CharacterMotor characterMotor { get; set; }
        public float fixedAge { get; set; }
        public GameObject gameObject { get; set; }
        public HealthComponent healthComponent { get; set; }
        public InputBankTest inputBank { get; set; }
        public bool isAuthority { get; set; }
        public ModelLocator modelLocator { get; set; }
        public SkillLocator skillLocator { get; set; }
        public Transform transform { get; set; }
        public static void Destroy(Object obj, float t) { }
        public static void Destroy(Object obj) { }
        public static GameObject Instantiate(GameObject original, Transform parent) => default;
        public virtual void Update() { }
    }
}
