// Stand-in for KinematicCharacterController's KinematicCharacterController.BaseCharacterController: the members the mod calls, not the real library.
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
    /// The controller side of the character motor: Motor is the KinematicCharacterMotor on the same
    /// object, added when missing (the real motor requires one).
    /// </summary>
    public partial class BaseCharacterController : global::UnityEngine.Networking.NetworkBehaviour
    {
        private KinematicCharacterMotor motor;

        public KinematicCharacterMotor Motor
        {
            get
            {
                if (!motor) motor = GetComponent<KinematicCharacterMotor>();
                if (!motor) motor = gameObject.AddComponent<KinematicCharacterMotor>();
                return motor;
            }
            set => motor = value;
        }
    }
}
