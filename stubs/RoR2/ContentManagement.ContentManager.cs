// Stand-in for the game (RoR2)'s RoR2.ContentManagement.ContentManager: loading the mods' content packs, not the real library.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using RoR2.Audio;

namespace RoR2.ContentManagement
{
    /// <summary>
    /// Host entry: after the plug-ins' Awake, the host calls <see cref="LoadContentPacks"/> (a
    /// second call does nothing).
    /// It asks collectContentPackProviders for the providers, runs each provider's
    /// LoadStaticContentAsync, then GenerateContentPackAsync, builds the catalogs (BodyCatalog,
    /// BuffCatalog, ItemCatalog, SurvivorCatalog, MasterCatalog,
    /// NetworkSoundEventCatalog) from the game's own content first and then each pack, runs
    /// FinalizeAsync, finds the [RegisterAchievement] classes and raises RoR2Application.onLoad.
    /// </summary>
    public static class ContentManager
    {
        public delegate void AddContentPackProviderDelegate(IContentPackProvider contentPackProvider);

        public static event Action<AddContentPackProviderDelegate> collectContentPackProviders;

        // The game's own pack first, then one per provider.
        public static ContentPack[] allLoadedContentPacks { get; private set; } = new ContentPack[0];

        public static void LoadContentPacks()
        {
            // The game loads its content once.
            if (allLoadedContentPacks.Length > 0) return;
            RoR2Application.EnsureInstance();

            List<IContentPackProvider> providers = new List<IContentPackProvider>();
            collectContentPackProviders?.Invoke(providers.Add);

            foreach (IContentPackProvider provider in providers) RunToEnd(provider.LoadStaticContentAsync(new LoadStaticContentAsyncArgs()));

            List<ContentPack> packs = new List<ContentPack> { GameContentPack() };
            foreach (IContentPackProvider provider in providers)
            {
                GetContentPackAsyncArgs args = new GetContentPackAsyncArgs();
                RunToEnd(provider.GenerateContentPackAsync(args));
                if (string.IsNullOrEmpty(args.output.identifier)) args.output.identifier = provider.identifier;
                packs.Add(args.output);
            }
            allLoadedContentPacks = packs.ToArray();

            foreach (ContentPack pack in packs) AddToCatalogs(pack);

            foreach (IContentPackProvider provider in providers) RunToEnd(provider.FinalizeAsync(new FinalizeAsyncArgs()));

            AchievementManager.Init();
            RoR2Application.RaiseOnLoad();
        }

        private static void AddToCatalogs(ContentPack pack)
        {
            foreach (var prefab in pack.bodyPrefabs) BodyCatalog.Add(prefab);
            foreach (var prefab in pack.masterPrefabs) MasterCatalog.Add(prefab);
            foreach (var buffDef in pack.buffDefs) BuffCatalog.Add(buffDef);
            foreach (var itemDef in pack.itemDefs) ItemCatalog.Add(itemDef);
            foreach (var survivorDef in pack.survivorDefs) SurvivorCatalog.Add(survivorDef);
            foreach (var soundDef in pack.networkSoundEventDefs) NetworkSoundEventCatalog.Add(soundDef);
        }

        // The game's content the mod reaches: the bodies and masters served by path so far, and
        // the buffs and items of RoR2Content and DLC1Content.
        private static ContentPack GameContentPack()
        {
            ContentPack pack = new ContentPack { identifier = "RoR2.BaseContent" };
            pack.bodyPrefabs.Add(GameAssets.LoadedBodies());
            pack.masterPrefabs.Add(GameAssets.LoadedMasters());
            pack.buffDefs.Add(StaticDefs<BuffDef>(typeof(RoR2Content), typeof(DLC1Content)));
            pack.itemDefs.Add(StaticDefs<ItemDef>(typeof(RoR2Content), typeof(DLC1Content)));
            return pack;
        }

        private static T[] StaticDefs<T>(params Type[] contentTypes) where T : class
        {
            List<T> defs = new List<T>();
            foreach (Type contentType in contentTypes)
            {
                foreach (Type nested in contentType.GetNestedTypes(BindingFlags.Public | BindingFlags.NonPublic))
                {
                    foreach (FieldInfo field in nested.GetFields(BindingFlags.Public | BindingFlags.Static))
                    {
                        if (field.FieldType != typeof(T)) continue;
                        // The game's defs exist from the start: one is made, named as its field, where none was set.
                        if (field.GetValue(null) == null)
                        {
                            UnityEngine.ScriptableObject made = UnityEngine.ScriptableObject.CreateInstance(typeof(T));
                            made.name = field.Name;
                            field.SetValue(null, made);
                        }
                        defs.Add((T)field.GetValue(null));
                    }
                }
            }
            return defs.ToArray();
        }

        // Runs a provider's step to its end, into any step it yields.
        private static void RunToEnd(IEnumerator step)
        {
            if (step == null) return;
            while (step.MoveNext())
            {
                if (step.Current is IEnumerator inner) RunToEnd(inner);
            }
        }
    }
}
