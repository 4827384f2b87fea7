// Stand-in for Unity's UnityEngine.Vector2: the members the mod calls, not the real library.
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
    public partial struct Vector2
    {
        public Vector2(float a0, float a1) { }
        public float x;
        public float y;
        public static Vector2 operator +(Vector2 a0, Vector2 a1) => default;
        public static Vector2 operator /(Vector2 a0, float a1) => default;
        public static implicit operator Vector3(Vector2 a0) => default;
        public static Vector2 operator *(float a0, Vector2 a1) => default;
        public static Vector2 operator *(Vector2 a0, float a1) => default;
        public static Vector2 operator -(Vector2 a0, Vector2 a1) => default;
        public float magnitude { get; set; }
        public Vector2 normalized => default;
        public static Vector2 Lerp(Vector2 a, Vector2 b, float t) => default;
        public static Vector2 zero { get; set; }
    }
}
