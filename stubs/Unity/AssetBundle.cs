// Stand-in for Unity's UnityEngine.AssetBundle: the members the mod calls, not the real library.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// The mod's asset bundle is not in the repository, so a bundle serves every asset asked for
    /// by name as a blank placeholder of the asked type with that name, made on the first load
    /// and the same object afterwards. A GameObject is a blank prefab (World.CreatePrefab) with an
    /// Animator and a ChildLocator, as the bundle's models have (the bundle can't tell a model from
    /// an effect; both are inert on an effect); a component type yields that component on such a
    /// prefab; a ScriptableObject type a new instance; anything else (Material, Sprite, Texture,
    /// Mesh...) a new blank object (a material with a blank shader).
    /// </summary>
    public partial class AssetBundle : Object
    {
        static readonly Dictionary<string, AssetBundle> loaded = new Dictionary<string, AssetBundle>();

        readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        internal AssetBundle()
        {
        }

        // The bundle of that file, whether or not the file exists (its art is placeholders).
        public static AssetBundle LoadFromFile(string path)
        {
            if (!loaded.TryGetValue(path, out AssetBundle bundle) || !bundle)
            {
                bundle = new AssetBundle { name = Path.GetFileName(path) };
                loaded[path] = bundle;
            }
            return bundle;
        }

        public T LoadAsset<T>(string name) where T : Object => (T)LoadAsset(name, typeof(T));

        private Object LoadAsset(string name, Type type)
        {
            string key = type.FullName + ":" + name;
            if (assets.TryGetValue(key, out Object asset) && asset) return asset;
            asset = Placeholder(name, type);
            assets[key] = asset;
            return asset;
        }

        static Object Placeholder(string name, Type type)
        {
            if (type == typeof(GameObject) || type == typeof(Object)) return BlankPrefab(name);
            if (typeof(Component).IsAssignableFrom(type))
            {
                GameObject prefab = BlankPrefab(name);
                return prefab.GetComponent(type) ?? prefab.AddComponent(type);
            }
            Object asset = typeof(ScriptableObject).IsAssignableFrom(type)
                ? ScriptableObject.CreateInstance(type)
                : (Object)Activator.CreateInstance(type, true);
            asset.name = name;
            return asset;
        }

        static GameObject BlankPrefab(string name)
        {
            GameObject prefab = World.CreatePrefab(name);
            prefab.AddComponent<Animator>();
            prefab.AddComponent<ChildLocator>();
            return prefab;
        }
    }
}
