// Stand-in for MonoMod's On.* hooks's On.RoR2.UI.HUD: the members the mod calls, not the real library.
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

namespace On.RoR2.UI
{
    public partial class HUD
    {
        public static event hook_Awake Awake;
        public delegate void hook_Awake(orig_Awake orig, global::RoR2.UI.HUD self);
        public delegate void orig_Awake(global::RoR2.UI.HUD self);
    }
}
