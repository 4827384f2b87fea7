// Stand-in for the game (RoR2)'s RoR2.Orbs.OrbManager: the members the mod calls, not the real library.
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

namespace RoR2.Orbs
{
    /// <summary>
    /// Flies orbs: each arrives (OnArrival) on the first fixed step at least its duration after
    /// AddOrb. The instance is made on first use, on a GameObject of its own.
    /// </summary>
    public partial class OrbManager : global::UnityEngine.MonoBehaviour
    {
        private static OrbManager instanceField;
        private readonly List<Orb> orbs = new List<Orb>();

        public static OrbManager instance
        {
            get
            {
                if (!instanceField) instanceField = new GameObject("OrbManager").AddComponent<OrbManager>();
                return instanceField;
            }
            set => instanceField = value;
        }

        public void AddOrb(Orb orb)
        {
            orb.Begin();
            orb.age = 0f;
            orbs.Add(orb);
        }

        private void FixedUpdate()
        {
            foreach (Orb orb in orbs.ToArray())
            {
                orb.age += Time.fixedDeltaTime;
                if (orb.age < orb.duration) continue;
                orbs.Remove(orb);
                orb.OnArrival();
            }
        }
    }
}
