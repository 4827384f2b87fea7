// Stand-in for Unity's UnityEngine.Material: the members the mod calls, not the real library.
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
    public partial class Material : Object
    {
        public Material(Material a0) { }
        public Material(Shader a0) { }
        public Color GetColor(string n) => default;
        public bool HasProperty(string n) => default;
        public Color color { get; set; }
        public Texture mainTexture { get; set; }
        public int renderQueue { get; set; }
        public Shader shader { get; set; }
        public void SetColor(string n, Color c) { }
        public void SetFloat(string n, float v) { }
        public void SetVector(string n, Vector4 v) { }
    }
}
