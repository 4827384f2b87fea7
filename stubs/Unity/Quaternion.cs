// Stand-in for Unity's UnityEngine.Quaternion: the members the mod calls, not the real library.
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
    public partial struct Quaternion
    {
        public static Quaternion operator *(Quaternion a0, Quaternion a1) => default;
        public static Vector3 operator *(Quaternion a0, Vector3 a1) => default;
        public static float Angle(Quaternion a, Quaternion b) => default;
        public static Quaternion AngleAxis(float angle, Vector3 axis) => default;
        public static Quaternion Euler(float x, float y, float z) => default;
        public static Quaternion LookRotation(Vector3 forward, Vector3 up) => default;
        public static Quaternion LookRotation(Vector3 forward) => default;
        public static Quaternion identity { get; set; }
        public static Quaternion Slerp(Quaternion a, Quaternion b, float t) => default;
    }
}
