using System;
using System.Collections.Generic;
using EntityStates;
using R2API;
using RoR2;
using RoR2.CharacterAI;
using UnityEngine;

namespace SasukeShippudenMod.Modules
{
    /// <summary>
    /// Builds the parts of prefabs the characters share: AI masters, hitbox groups and entity
    /// state machines.
    /// </summary>
    public static class Prefabs
    {
        /// <summary>
        /// A master for the body with the game's AI and none of its skill drivers: the caller
        /// adds its own, in priority order. Registered with Content.
        /// </summary>
        public static GameObject CreateBlankMasterPrefab(GameObject bodyPrefab, string masterName)
        {
            GameObject template = LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterMasters/CommandoMonsterMaster");
            GameObject master = PrefabAPI.InstantiateClone(template, masterName, true);
            master.GetComponent<CharacterMaster>().bodyPrefab = bodyPrefab;

            foreach (AISkillDriver driver in master.GetComponents<AISkillDriver>())
            {
                UnityEngine.Object.DestroyImmediate(driver);
            }

            Content.AddMasterPrefab(master);
            return master;
        }

        /// <summary>
        /// Makes each transform a hitbox (its position and scale are the box) and groups them
        /// under the name the attacks look up.
        /// </summary>
        public static void SetupHitBoxGroup(GameObject modelPrefab, string hitBoxGroupName, params Transform[] hitboxTransforms)
        {
            List<HitBox> hitBoxes = new List<HitBox>();
            foreach (Transform hitboxTransform in hitboxTransforms)
            {
                hitBoxes.Add(hitboxTransform.gameObject.AddComponent<HitBox>());
            }

            HitBoxGroup hitBoxGroup = modelPrefab.AddComponent<HitBoxGroup>();
            hitBoxGroup.hitBoxes = hitBoxes.ToArray();
            hitBoxGroup.groupName = hitBoxGroupName;
        }

        /// <summary>
        /// Removes the template's state machines and every reference to them, so the character
        /// can add its own.
        /// </summary>
        public static void ClearEntityStateMachines(GameObject bodyPrefab)
        {
            foreach (EntityStateMachine machine in bodyPrefab.GetComponents<EntityStateMachine>())
            {
                UnityEngine.Object.DestroyImmediate(machine);
            }

            bodyPrefab.GetComponent<NetworkStateMachine>().stateMachines = new EntityStateMachine[0];

            CharacterDeathBehavior deathBehavior = bodyPrefab.GetComponent<CharacterDeathBehavior>();
            deathBehavior.deathStateMachine = null;
            deathBehavior.idleStateMachine = new EntityStateMachine[0];

            SetStateOnHurt setStateOnHurt = bodyPrefab.GetComponent<SetStateOnHurt>();
            setStateOnHurt.targetStateMachine = null;
            setStateOnHurt.idleStateMachine = new EntityStateMachine[0];
        }

        /// <summary>
        /// The body's main machine: it runs mainStateType between skills, starts in
        /// initialStateType, and takes the death state and hurt stuns.
        /// </summary>
        public static void AddMainEntityStateMachine(GameObject bodyPrefab, string machineName, Type mainStateType, Type initialStateType)
        {
            EntityStateMachine machine = AddMachine(bodyPrefab, machineName, mainStateType, initialStateType);

            bodyPrefab.GetComponent<CharacterDeathBehavior>().deathStateMachine = machine;

            bodyPrefab.GetComponent<SetStateOnHurt>().targetStateMachine = machine;
        }

        /// <summary>
        /// A further machine that idles between skills and is set idle on death and on hurt
        /// stuns.
        /// </summary>
        public static void AddEntityStateMachine(GameObject bodyPrefab, string machineName)
        {
            EntityStateMachine machine = AddMachine(bodyPrefab, machineName, typeof(Idle), typeof(Idle));

            CharacterDeathBehavior deathBehavior = bodyPrefab.GetComponent<CharacterDeathBehavior>();
            deathBehavior.idleStateMachine = Append(deathBehavior.idleStateMachine, machine);

            SetStateOnHurt setStateOnHurt = bodyPrefab.GetComponent<SetStateOnHurt>();
            setStateOnHurt.idleStateMachine = Append(setStateOnHurt.idleStateMachine, machine);
        }

        // A machine named machineName, synced over the network with the body's others.
        static EntityStateMachine AddMachine(GameObject bodyPrefab, string machineName, Type mainStateType, Type initialStateType)
        {
            EntityStateMachine machine = bodyPrefab.AddComponent<EntityStateMachine>();
            machine.customName = machineName;
            machine.mainStateType = new SerializableEntityStateType(mainStateType);
            machine.initialStateType = new SerializableEntityStateType(initialStateType);

            NetworkStateMachine networkStateMachine = bodyPrefab.GetComponent<NetworkStateMachine>();
            networkStateMachine.stateMachines = Append(networkStateMachine.stateMachines, machine);
            return machine;
        }

        static T[] Append<T>(T[] array, T item)
        {
            List<T> list = new List<T>(array);
            list.Add(item);
            return list.ToArray();
        }
    }
}
