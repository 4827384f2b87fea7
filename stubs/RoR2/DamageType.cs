// Stand-in for the game (RoR2)'s RoR2.DamageType: the members the mod calls, not the real library.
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
    [global::System.Flags] public enum DamageType
    {
        Generic = 0,
        BypassArmor = 1,
        BypassBlock = 2,
        // The game's own bit: the mod tests it raw ((1u << 26) in BossMechanics).
        DoT = 1 << 26,
        FallDamage = 8,
        Freeze2s = 16,
        IgniteOnHit = 64,
        Silent = 128,
        Stun1s = 256,
    }
}
