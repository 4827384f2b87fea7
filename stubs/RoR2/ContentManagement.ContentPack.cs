// Stand-in for the game (RoR2)'s RoR2.ContentManagement.ContentPack and NamedAssetCollection, not the real library.
using System;
using System.Collections;
using System.Collections.Generic;
using RoR2.Skills;
using UnityEngine;

namespace RoR2.ContentManagement
{
    // What one provider adds to the game, kind by kind.
    public class ContentPack
    {
        public string identifier;
        public NamedAssetCollection<GameObject> bodyPrefabs = new NamedAssetCollection<GameObject>();
        public NamedAssetCollection<GameObject> masterPrefabs = new NamedAssetCollection<GameObject>();
        public NamedAssetCollection<GameObject> projectilePrefabs = new NamedAssetCollection<GameObject>();
        public NamedAssetCollection<SurvivorDef> survivorDefs = new NamedAssetCollection<SurvivorDef>();
        public NamedAssetCollection<UnlockableDef> unlockableDefs = new NamedAssetCollection<UnlockableDef>();
        public NamedAssetCollection<SkillDef> skillDefs = new NamedAssetCollection<SkillDef>();
        public NamedAssetCollection<SkillFamily> skillFamilies = new NamedAssetCollection<SkillFamily>();
        public NamedAssetCollection<Type> entityStateTypes = new NamedAssetCollection<Type>();
        public NamedAssetCollection<BuffDef> buffDefs = new NamedAssetCollection<BuffDef>();
        public NamedAssetCollection<EffectDef> effectDefs = new NamedAssetCollection<EffectDef>();
        public NamedAssetCollection<NetworkSoundEventDef> networkSoundEventDefs = new NamedAssetCollection<NetworkSoundEventDef>();
        public NamedAssetCollection<ItemDef> itemDefs = new NamedAssetCollection<ItemDef>();

        // Replaces dest's contents with src's.
        public static void Copy(ContentPack src, ContentPack dest)
        {
            dest.identifier = src.identifier;
            src.bodyPrefabs.CopyTo(dest.bodyPrefabs);
            src.masterPrefabs.CopyTo(dest.masterPrefabs);
            src.projectilePrefabs.CopyTo(dest.projectilePrefabs);
            src.survivorDefs.CopyTo(dest.survivorDefs);
            src.unlockableDefs.CopyTo(dest.unlockableDefs);
            src.skillDefs.CopyTo(dest.skillDefs);
            src.skillFamilies.CopyTo(dest.skillFamilies);
            src.entityStateTypes.CopyTo(dest.entityStateTypes);
            src.buffDefs.CopyTo(dest.buffDefs);
            src.effectDefs.CopyTo(dest.effectDefs);
            src.networkSoundEventDefs.CopyTo(dest.networkSoundEventDefs);
            src.itemDefs.CopyTo(dest.itemDefs);
        }
    }

    // Assets of one kind in the order added.
    public class NamedAssetCollection<T> : IEnumerable<T>
    {
        private readonly List<T> assets = new List<T>();

        public int Length => assets.Count;

        public void Add(T[] newAssets)
        {
            if (newAssets != null) assets.AddRange(newAssets);
        }

        internal void CopyTo(NamedAssetCollection<T> dest)
        {
            dest.assets.Clear();
            dest.assets.AddRange(assets);
        }

        public IEnumerator<T> GetEnumerator() => assets.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => assets.GetEnumerator();
    }
}
