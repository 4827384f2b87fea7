// Stand-in for the game (RoR2)'s RoR2.EffectManager: the members the mod calls, not the real library.
// spawnedEffects only the tests read, to see which effects a skill spawned and with what data.
using System;
using System.Collections.Generic;
using UnityEngine;
using RoR2;
using RoR2.Audio;
using Object = UnityEngine.Object;

namespace RoR2
{
    /// <summary>
    /// Spawns effects: each call is recorded in <see cref="spawnedEffects"/> (in order) and the
    /// prefab is instantiated at the data's origin and rotation, its EffectComponent given a copy of
    /// the data, so the prefab's own components run. Network sound events play their event names
    /// (from NetworkSoundEventCatalog) through Util.PlaySound, so they appear in Util.playedSounds.
    /// </summary>
    public partial class EffectManager
    {
        public static readonly List<SpawnedEffect> spawnedEffects = new List<SpawnedEffect>();

        // One spawn: the prefab and a copy of the data it was given.
        public class SpawnedEffect
        {
            public GameObject prefab;
            public EffectData effectData;
        }

        public static void SpawnEffect(GameObject effectPrefab, EffectData effectData, bool transmit)
        {
            if (!effectPrefab) return;
            effectData = effectData ?? new EffectData();
            GameObject instance = Object.Instantiate(effectPrefab, effectData.origin, effectData.rotation);
            EffectComponent component = instance.GetComponent<EffectComponent>();
            if (component) component.effectData = effectData.Clone();
            spawnedEffects.Add(new SpawnedEffect { prefab = effectPrefab, effectData = effectData.Clone() });
        }

        // At the muzzle child of obj's model, else at obj; the effect follows the muzzle if it parents itself.
        public static void SimpleMuzzleFlash(GameObject effectPrefab, GameObject obj, string muzzleName, bool transmit)
        {
            if (!effectPrefab || !obj) return;
            ModelLocator locator = obj.GetComponent<ModelLocator>();
            Transform model = locator ? locator.modelTransform : null;
            ChildLocator children = model ? model.GetComponent<ChildLocator>() : null;
            Transform muzzle = children ? children.FindChild(muzzleName) : null;
            var data = new EffectData { origin = muzzle ? muzzle.position : obj.transform.position, rootObject = obj };
            data.referencedTransform = muzzle ? muzzle : obj.transform;
            SpawnEffect(effectPrefab, data, transmit);
        }

        internal static void SimpleImpactEffect(GameObject effectPrefab, Vector3 hitPos, Vector3 normal, bool transmit)
        {
            SpawnEffect(effectPrefab, new EffectData { origin = hitPos, rotation = Util.QuaternionSafeLookRotation(normal) }, transmit);
        }

        public static void SimpleSoundEffect(NetworkSoundEventIndex soundEventIndex, Vector3 soundPosition, bool transmit)
        {
            Util.PlaySound(NetworkSoundEventCatalog.GetEventNameFromNetworkIndex(soundEventIndex), null);
        }
    }
}
