// Stand-in for Unity's UnityEngine.Mesh: the members the mod calls, not the real library.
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
    public partial class Mesh : Object
    {
        public Mesh() { }
        public int[] GetTriangles(int sub) => default;
        public void MarkDynamic() { }
        public BoneWeight[] boneWeights { get; set; }
        public Bounds bounds { get; set; }
        public Color[] colors { get; set; }
        public Vector3[] normals { get; set; }
        public int subMeshCount { get; set; }
        public int[] triangles { get; set; }
        public Vector2[] uv { get; set; }
        public int vertexCount { get; set; }
        public Vector3[] vertices { get; set; }
        public void RecalculateBounds() { }
        public void RecalculateNormals() { }
        public void SetTriangles(int[] t, int sub) { }
        public void SetTriangles(List<int> t, int sub) { }
        public void SetVertices(List<Vector3> v) { }
    }
}
