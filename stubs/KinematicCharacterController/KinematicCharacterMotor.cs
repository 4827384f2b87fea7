// Stand-in for KinematicCharacterController's KinematicCharacterController.KinematicCharacterMotor: the members the mod calls, not the real library.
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

namespace KinematicCharacterController
{
    /// <summary>
    /// The capsule and position of a character. The position is the object's transform;
    /// ForceUnground keeps the character off the ground for a while, which CharacterMotor reads.
    /// </summary>
    public partial class KinematicCharacterMotor : global::UnityEngine.MonoBehaviour
    {
        private CapsuleCollider capsule;
        private float ungroundUntil = float.NegativeInfinity;

        public float CurrentCapsuleRadius { get; set; } = 0.5f;
        public float CurrentCapsuleHeight { get; set; } = 1.82f;
        public float CurrentCapsuleYOffset { get; set; }

        public CapsuleCollider Capsule
        {
            get
            {
                if (!capsule) capsule = GetComponent<CapsuleCollider>();
                return capsule ? capsule : null;
            }
            set => capsule = value;
        }

        public Vector3 TransientPosition => transform.position;

        // True while a ForceUnground is in effect.
        public bool MustUnground() => Time.fixedTime < ungroundUntil;

        public void ForceUnground(float time = 0.1f)
        {
            ungroundUntil = Time.fixedTime + time;
        }

        public void SetCapsuleDimensions(float radius, float height, float yOffset)
        {
            CurrentCapsuleRadius = radius;
            CurrentCapsuleHeight = height;
            CurrentCapsuleYOffset = yOffset;
        }

        public void SetPosition(Vector3 position, bool bypassInterpolation = true)
        {
            transform.position = position;
        }
    }
}
