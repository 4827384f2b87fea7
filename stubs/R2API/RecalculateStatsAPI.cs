// Stand-in for R2API's R2API.RecalculateStatsAPI: the members the mod calls, not the real library.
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

namespace R2API
{
    public partial class RecalculateStatsAPI
    {
        // Every handler adds to the one args object before CharacterBody.RecalculateStats reads it.
        public static event StatHookEventHandler GetStatCoefficients;

        internal static void Collect(global::RoR2.CharacterBody body, StatHookEventArgs args)
        {
            GetStatCoefficients?.Invoke(body, args);
        }

        public partial class StatHookEventArgs
        {
            public float armorAdd;
            public float damageMultAdd;
            public int jumpCountAdd;
            public float moveSpeedMultAdd;
            public float moveSpeedReductionMultAdd;
        }

        public delegate void StatHookEventHandler(global::RoR2.CharacterBody sender, StatHookEventArgs args);
    }
}
