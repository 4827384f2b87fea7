// Stand-in for Unity's UnityEngine.LineRenderer: the members the mod calls, not the real library.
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
    public partial class LineRenderer : Renderer
    {
        public LineAlignment alignment { get; set; }
        public Gradient colorGradient { get; set; }
        public Color endColor { get; set; }
        public int numCapVertices { get; set; }
        public int numCornerVertices { get; set; }
        public int positionCount { get; set; }
        public Color startColor { get; set; }
        public LineTextureMode textureMode { get; set; }
        public bool useWorldSpace { get; set; }
        public AnimationCurve widthCurve { get; set; }
        public float widthMultiplier { get; set; }
        public void SetPosition(int i, Vector3 p) { }
        public void SetPositions(Vector3[] p) { }
    }
}
