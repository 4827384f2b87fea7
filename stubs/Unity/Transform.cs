// Stand-in for Unity's UnityEngine.Transform: the members the mod calls, not the real library.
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
    public partial class Transform : Component
    {
        public Transform Find(string n) => default;
        public IEnumerator GetEnumerator() => default;
        public void GetPositionAndRotation(out Vector3 p, out Quaternion r) { p = default; r = default; }
        public int GetSiblingIndex() => default;
        public Vector3 InverseTransformPoint(Vector3 p) => default;
        public bool IsChildOf(Transform p) => default;
        public Vector3 forward { get; set; }
        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; }
        public Vector3 localScale { get; set; }
        public Vector3 lossyScale { get; set; }
        public Transform parent { get; set; }
        public Vector3 position { get; set; }
        public Quaternion rotation { get; set; }
        public Matrix4x4 worldToLocalMatrix { get; set; }
        public void Rotate(float x, float y, float z, Space s) { }
        public void Rotate(Vector3 e, Space s) { }
        public void SetParent(Transform p, bool worldPositionStays) { }
        public void SetPositionAndRotation(Vector3 p, Quaternion r) { }
        public void SetSiblingIndex(int i) { }
        public Vector3 TransformPoint(Vector3 p) => default;
    }
}
