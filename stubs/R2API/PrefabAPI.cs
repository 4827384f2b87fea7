// Stand-in for R2API's R2API.PrefabAPI: the members the mod calls, not the real library.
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
    // InstantiateClone makes a prefab copy of g under the new name: like the game's assets it is never live, and Instantiate of it is.
    public static partial class PrefabAPI
    {
        public static GameObject InstantiateClone(this GameObject g, string nameToSet, bool registerNetwork)
        {
            GameObject clone = World.InstantiatePrefab(g);
            clone.name = nameToSet;
            return clone;
        }

        public static GameObject InstantiateClone(this GameObject g, string nameToSet) => InstantiateClone(g, nameToSet, true);
    }
}
