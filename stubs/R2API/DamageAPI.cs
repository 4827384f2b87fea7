// Stand-in for R2API's R2API.DamageAPI: the members the mod calls, not the real library.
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

namespace R2API
{
    public static partial class DamageAPI
    {
        public static void AddModdedDamageType(this BlastAttack blastAttack, ModdedDamageType t) { }
        public static void AddModdedDamageType(this BulletAttack bulletAttack, ModdedDamageType t) { }
        public static void AddModdedDamageType(this OverlapAttack overlapAttack, ModdedDamageType t) { }
        public static void AddModdedDamageType(ref DamageTypeCombo combo, ModdedDamageType t) { }
        public static bool HasModdedDamageType(this DamageInfo damageInfo, ModdedDamageType t) => default;
        public static ModdedDamageType ReserveDamageType() => default;
        public enum ModdedDamageType
        {
        }
    }
}
