// Stand-in for the game (RoR2)'s RoR2.EffectData: the members the mod calls, not the real library.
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

namespace RoR2
{
    // What an effect is told when spawned. rootObject (or a networked object) is the object it refers to.
    public partial class EffectData
    {
        public EffectData() { }
        public Color32 color;
        public bool genericBool;
        public float genericFloat;
        public uint genericUInt;
        public Vector3 origin;
        public Quaternion rotation = Quaternion.identity;
        public float scale = 1f;
        public Vector3 start;
        public GameObject rootObject { get; set; }
        // The transform an effect positions or parents itself at.
        internal Transform referencedTransform;
        private GameObject networkedObject;

        public GameObject ResolveNetworkedObjectReference() => networkedObject ? networkedObject : null;

        public void SetNetworkedObjectReference(GameObject networkedObject)
        {
            this.networkedObject = networkedObject;
        }

        public EffectData Clone() => (EffectData)MemberwiseClone();
    }
}
