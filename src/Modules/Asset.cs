using System.IO;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace SasukeShippudenMod.Modules
{
    /// <summary>
    /// Loads the mod's asset bundle, and the game assets and effect prefabs built from them.
    /// </summary>
    public static class Asset
    {
        // The bundle file sits beside the plug-in's dll.
        public static AssetBundle LoadAssetBundle(string bundleName)
        {
            string path = Path.Combine(Path.GetDirectoryName(typeof(Asset).Assembly.Location), bundleName);
            AssetBundle assetBundle = AssetBundle.LoadFromFile(path);
            if (!assetBundle) Log.Error("asset bundle " + bundleName + " not found at " + path);
            return assetBundle;
        }

        // One of the game's crosshairs, by its short name ("SimpleDot").
        public static GameObject LoadCrosshair(string crosshairName)
        {
            return LegacyResourcesAPI.Load<GameObject>("Prefabs/Crosshair/" + crosshairName + "Crosshair");
        }

        public static GameObject LoadEffect(AssetBundle assetBundle, string resourceName, bool parentToTransform)
        {
            return LoadEffect(assetBundle, resourceName, "", parentToTransform);
        }

        /// <summary>
        /// A bundle prefab made into a registered effect: it plays soundName when spawned, follows
        /// the referenced transform when parentToTransform, is never culled and is destroyed
        /// after 12 seconds. Callers change the lifetime and flags afterwards. Null when the
        /// bundle lacks it.
        /// </summary>
        public static GameObject LoadEffect(AssetBundle assetBundle, string resourceName, string soundName, bool parentToTransform)
        {
            GameObject effect = assetBundle.LoadAsset<GameObject>(resourceName);
            if (!effect)
            {
                Log.ErrorAssetBundle(resourceName, assetBundle.name);
                return null;
            }

            effect.AddComponent<DestroyOnTimer>().duration = 12f;
            effect.AddComponent<NetworkIdentity>();
            effect.AddComponent<VFXAttributes>().vfxPriority = VFXAttributes.VFXPriority.Always;
            EffectComponent effectComponent = effect.AddComponent<EffectComponent>();
            effectComponent.applyScale = false;
            effectComponent.parentToReferencedTransform = parentToTransform;
            effectComponent.positionAtReferencedTransform = true;
            effectComponent.soundName = soundName;

            Content.CreateAndAddEffectDef(effect);
            return effect;
        }
    }
}
