using System;
using System.Collections.Generic;
using RoR2;
using RoR2.Skills;
using UnityEngine;

namespace SasukeShippudenMod.Modules
{
    /// <summary>
    /// Everything the mod adds to the game, gathered while the character is built. ContentPacks
    /// hands these lists to the game's content manager, which puts them in its catalogs.
    /// </summary>
    public static class Content
    {
        internal static List<GameObject> bodyPrefabs = new List<GameObject>();
        internal static List<GameObject> masterPrefabs = new List<GameObject>();
        internal static List<GameObject> projectilePrefabs = new List<GameObject>();
        internal static List<SurvivorDef> survivorDefs = new List<SurvivorDef>();
        internal static List<UnlockableDef> unlockableDefs = new List<UnlockableDef>();
        internal static List<SkillDef> skillDefs = new List<SkillDef>();
        internal static List<SkillFamily> skillFamilies = new List<SkillFamily>();
        internal static List<Type> entityStates = new List<Type>();
        internal static List<BuffDef> buffDefs = new List<BuffDef>();
        internal static List<EffectDef> effectDefs = new List<EffectDef>();
        internal static List<NetworkSoundEventDef> networkSoundEventDefs = new List<NetworkSoundEventDef>();
        internal static List<ItemDef> itemDefs = new List<ItemDef>();

        public static void AddCharacterBodyPrefab(GameObject bodyPrefab)
        {
            bodyPrefabs.Add(bodyPrefab);
        }

        public static void AddMasterPrefab(GameObject masterPrefab)
        {
            masterPrefabs.Add(masterPrefab);
        }

        public static void AddProjectilePrefab(GameObject projectilePrefab)
        {
            projectilePrefabs.Add(projectilePrefab);
        }

        public static void AddSurvivorDef(SurvivorDef survivorDef)
        {
            survivorDefs.Add(survivorDef);
        }

        public static void AddSkillDef(SkillDef skillDef)
        {
            skillDefs.Add(skillDef);
        }

        public static void AddSkillFamily(SkillFamily skillFamily)
        {
            skillFamilies.Add(skillFamily);
        }

        // The game only lets a machine enter state types that are registered.
        public static void AddEntityState(Type entityState)
        {
            entityStates.Add(entityState);
        }

        public static void AddItemDef(ItemDef itemDef)
        {
            itemDefs.Add(itemDef);
        }

        // Callers set isHidden and the like on the returned buff themselves.
        public static BuffDef CreateAndAddBuff(string buffName, Sprite buffIcon, Color buffColor, bool canStack, bool isDebuff)
        {
            BuffDef buffDef = ScriptableObject.CreateInstance<BuffDef>();
            buffDef.name = buffName;
            buffDef.buffColor = buffColor;
            buffDef.canStack = canStack;
            buffDef.isDebuff = isDebuff;
            buffDef.iconSprite = buffIcon;

            buffDefs.Add(buffDef);
            return buffDef;
        }

        // The spelling "Unlockble" is the one every caller uses.
        public static UnlockableDef CreateAndAddUnlockbleDef(string identifier, string nameToken, Sprite achievementIcon)
        {
            UnlockableDef unlockableDef = ScriptableObject.CreateInstance<UnlockableDef>();
            unlockableDef.cachedName = identifier;
            unlockableDef.nameToken = nameToken;
            unlockableDef.achievementIcon = achievementIcon;

            unlockableDefs.Add(unlockableDef);
            return unlockableDef;
        }

        // The prefab must already carry its EffectComponent.
        public static void CreateAndAddEffectDef(GameObject effectPrefab)
        {
            effectDefs.Add(new EffectDef(effectPrefab));
        }

        // A Wwise event the server can play on every peer; its index is read once the catalog
        // has been built.
        public static NetworkSounds CreateAndAddNetworkSounds(string eventName)
        {
            NetworkSounds networkSounds = ScriptableObject.CreateInstance<NetworkSounds>();
            networkSounds.name = eventName;
            networkSounds.eventName = eventName;

            networkSoundEventDefs.Add(networkSounds);
            return networkSounds;
        }
    }
}
