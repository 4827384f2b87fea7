// Stand-in for the game (RoR2)'s RoR2.EffectComponent: the members the mod calls, not the real library.
using UnityEngine;
using RoR2;

namespace RoR2
{
    /// <summary>
    /// An effect instance: at Start it plays soundName, takes the data's scale when applyScale,
    /// and moves to or under the referenced transform (the data's muzzle or rootObject) when asked.
    /// </summary>
    public partial class EffectComponent : global::UnityEngine.MonoBehaviour
    {
        public bool applyScale;
        public EffectData effectData;
        public bool parentToReferencedTransform;
        public bool positionAtReferencedTransform;
        public string soundName;

        private void Start()
        {
            if (effectData == null) return;
            if (!string.IsNullOrEmpty(soundName)) Util.PlaySound(soundName, gameObject);
            if (applyScale) transform.localScale = Vector3.one * effectData.scale;
            Transform referenced = effectData.referencedTransform;
            if (!referenced && effectData.rootObject) referenced = effectData.rootObject.transform;
            if (!referenced) return;
            if (positionAtReferencedTransform) transform.SetPositionAndRotation(referenced.position, referenced.rotation);
            if (parentToReferencedTransform) transform.SetParent(referenced, true);
        }
    }
}
