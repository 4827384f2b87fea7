// Stand-in for the game (RoR2)'s RoR2.CharacterAI.AISkillDriver: the members the mod calls, not the real library.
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

namespace RoR2.CharacterAI
{
    public partial class AISkillDriver : global::UnityEngine.MonoBehaviour
    {
        public bool activationRequiresAimConfirmation;
        public bool activationRequiresAimTargetLoS;
        public bool activationRequiresTargetLoS;
        public AimType aimType;
        public ButtonPressType buttonPressType;
        public string customName;
        public float driverUpdateTimerOverride;
        public float maxDistance;
        public int maxTimesSelected;
        public float minDistance;
        public float moveInputScale;
        public MovementType movementType;
        public TargetType moveTargetType;
        public bool requireSkillReady;
        public bool selectionRequiresAimTarget;
        public bool selectionRequiresOnGround;
        public bool selectionRequiresTargetLoS;
        public SkillSlot skillSlot;
        public enum AimType
        {
            AtMoveTarget,
        }
        public enum ButtonPressType
        {
            Hold,
            TapContinuous,
        }
        public enum MovementType
        {
            ChaseMoveTarget,
            Stop,
        }
        public enum TargetType
        {
            CurrentEnemy,
        }
    }
}
