// Stand-in for the game (RoR2)'s RoR2.TeleportHelper: the members the mod calls, not the real library.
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
    public partial class TeleportHelper
    {
        // Puts the body's feet at targetFootPosition and stops it.
        public static void TeleportBody(CharacterBody body, Vector3 targetFootPosition, bool forceOutOfVehicle = false)
        {
            if (!body) return;
            Vector3 position = targetFootPosition + (body.transform.position - body.footPosition);
            CharacterMotor motor = body.characterMotor;
            if (!motor)
            {
                body.transform.position = position;
                return;
            }
            motor.Motor.SetPosition(position);
            motor.velocity = Vector3.zero;
        }
    }
}
