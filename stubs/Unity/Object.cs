// Stand-in for Unity's UnityEngine.Object: the members the mod calls, not the real library.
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

namespace UnityEngine
{
    public partial class Object
    {
        public static bool operator ==(Object a0, Object a1) => default;
        public static implicit operator bool(Object a0) => default;
        public static bool operator !=(Object a0, Object a1) => default;
        public string name { get; set; }
        public static void Destroy(Object obj, float t) { }
        public static void Destroy(Object obj) { }
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { }
        public static void DestroyImmediate(Object obj) { }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) => default;
        public static T Instantiate<T>(T original, Transform parent) => default;
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) => default;
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) => default;
        public static T Instantiate<T>(T original) => default;
    }
}
