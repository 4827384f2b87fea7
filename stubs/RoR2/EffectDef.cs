// Stand-in for the game (RoR2)'s RoR2.EffectDef: an effect prefab for the catalog, not the real library.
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
    // An effect prefab as the effect catalog holds it.
    public partial class EffectDef
    {
        public GameObject prefab;

        public EffectDef()
        {
        }

        public EffectDef(GameObject effectPrefab)
        {
            prefab = effectPrefab;
        }

        public string prefabName => prefab ? prefab.name : null;
    }
}
