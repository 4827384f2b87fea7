// Stand-in for Unity's UnityEngine.Vector3: the members the mod calls, not the real library.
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
    public partial struct Vector3
    {
        public Vector3() { }
        public Vector3(float a0, float a1, float a2) { }
        public float x;
        public float y;
        public float z;
        public void Normalize() { }
        public static Vector3 operator +(Vector3 a0, Vector3 a1) => default;
        public static Vector3 operator /(Vector3 a0, float a1) => default;
        public static bool operator ==(Vector3 a0, Vector3 a1) => default;
        public static bool operator !=(Vector3 a0, Vector3 a1) => default;
        public static Vector3 operator *(float a0, Vector3 a1) => default;
        public static Vector3 operator *(Vector3 a0, float a1) => default;
        public static Vector3 operator -(Vector3 a0, Vector3 a1) => default;
        public static Vector3 operator -(Vector3 a0) => default;
        public float magnitude { get; set; }
        public Vector3 normalized => default;
        public float sqrMagnitude { get; set; }
        public static float Angle(Vector3 a, Vector3 b) => default;
        public static Vector3 Cross(Vector3 a, Vector3 b) => default;
        public static float Distance(Vector3 a, Vector3 b) => default;
        public static float Dot(Vector3 a, Vector3 b) => default;
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => default;
        public static Vector3 LerpUnclamped(Vector3 a, Vector3 b, float t) => default;
        public static Vector3 Max(Vector3 a, Vector3 b) => default;
        public static Vector3 Min(Vector3 a, Vector3 b) => default;
        public static Vector3 MoveTowards(Vector3 a, Vector3 b, float d) => default;
        public static Vector3 Project(Vector3 v, Vector3 n) => default;
        public static Vector3 ProjectOnPlane(Vector3 v, Vector3 n) => default;
        public static Vector3 down { get; set; }
        public static Vector3 forward { get; set; }
        public static Vector3 one { get; set; }
        public static Vector3 right { get; set; }
        public static Vector3 up { get; set; }
        public static Vector3 zero { get; set; }
        public static Vector3 RotateTowards(Vector3 a, Vector3 b, float r, float m) => default;
        public static Vector3 Slerp(Vector3 a, Vector3 b, float t) => default;
    }
}
