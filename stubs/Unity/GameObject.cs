// Stand-in for Unity's UnityEngine.GameObject: the members the mod calls, not the real library.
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
    public partial class GameObject : Object
    {
        public GameObject(string a0, Type[] a1) { }
        public GameObject(string a0) { }
        public T AddComponent<T>() => default;
        public Component GetComponent(Type t) => default;
        public T GetComponent<T>() => default;
        public T GetComponentInChildren<T>(bool includeInactive) => default;
        public T[] GetComponentsInChildren<T>() => default;
        public T[] GetComponentsInChildren<T>(bool includeInactive) => default;
        public bool activeInHierarchy { get; set; }
        public bool activeSelf { get; set; }
        public int layer { get; set; }
        public Transform transform { get; set; }
        public void SetActive(bool value) { }
        public static GameObject CreatePrimitive(PrimitiveType type) => default;
    }
}
