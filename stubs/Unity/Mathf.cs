// Stand-in for Unity's UnityEngine.Mathf: the members the mod calls, not the real library.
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
    public partial class Mathf
    {
        public static float Abs(float f) => default;
        public static float Asin(float f) => default;
        public static float Atan2(float y, float x) => default;
        public static int CeilToInt(float f) => default;
        public static float Clamp(float v, float min, float max) => default;
        public static int Clamp(int v, int min, int max) => default;
        public static float Clamp01(float v) => default;
        public const float Deg2Rad = 0;
        public const float PI = 0;
        public const float Rad2Deg = 0;
        public static float Cos(float f) => default;
        public static float DeltaAngle(float a, float b) => default;
        public static float Exp(float p) => default;
        public static float Floor(float f) => default;
        public static int FloorToInt(float f) => default;
        public static float InverseLerp(float a, float b, float v) => default;
        public static float Lerp(float a, float b, float t) => default;
        public static float Max(float a, float b) => default;
        public static int Max(int a, int b) => default;
        public static float Min(float a, float b) => default;
        public static int Min(int a, int b) => default;
        public static float MoveTowards(float c, float t, float d) => default;
        public static float MoveTowardsAngle(float c, float t, float d) => default;
        public static float PerlinNoise(float x, float y) => default;
        public static float Pow(float f, float p) => default;
        public static float Repeat(float t, float l) => default;
        public static int RoundToInt(float f) => default;
        public static float Sign(float f) => default;
        public static float Sin(float f) => default;
        public static float SmoothStep(float a, float b, float t) => default;
        public static float Sqrt(float f) => default;
    }
}
