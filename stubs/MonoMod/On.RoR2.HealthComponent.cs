// Stand-in for MonoMod's On.* hooks's On.RoR2.HealthComponent: the members the mod calls, not the real library.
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

namespace On.RoR2
{
    public partial class HealthComponent
    {
        // The last hook added runs first; each gets the next one (in the end the game's own process) as orig.
        public static event hook_TakeDamageProcess TakeDamageProcess;

        public delegate void hook_TakeDamageProcess(orig_TakeDamageProcess orig, global::RoR2.HealthComponent self, global::RoR2.DamageInfo damageInfo);

        public delegate void orig_TakeDamageProcess(global::RoR2.HealthComponent self, global::RoR2.DamageInfo damageInfo);

        internal static void RunTakeDamageProcess(global::RoR2.HealthComponent self, global::RoR2.DamageInfo damageInfo, orig_TakeDamageProcess original)
        {
            orig_TakeDamageProcess call = original;
            if (TakeDamageProcess != null)
            {
                foreach (hook_TakeDamageProcess hook in TakeDamageProcess.GetInvocationList())
                {
                    orig_TakeDamageProcess inner = call;
                    call = (s, d) => hook(inner, s, d);
                }
            }
            call(self, damageInfo);
        }
    }
}
