using RoR2;
using UnityEngine;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Components
{
    // On the bolt and Kirin strike effects: a bolt from the effect's start (the sky) down to its
    // origin, sized by the effect's scale.
    public class SkyBolts : MonoBehaviour
    {
        public static readonly Color boltColor = new Color(0.6f, 0.85f, 1f);

        // Spawners that give no start get a bolt straight down from this high.
        private const float skyHeight = 25f;

        // The ground under or over a point, or the point itself when there is none near.
        public static Vector3 OnGround(Vector3 point)
        {
            return Physics.Raycast(point + Vector3.up * 10f, Vector3.down, out RaycastHit ground, 30f, LayerIndex.world.mask, QueryTriggerInteraction.Ignore)
                ? ground.point : point;
        }

        private void Start()
        {
            EffectComponent effect = GetComponent<EffectComponent>();
            if (!effect || effect.effectData == null)
            {
                return;
            }

            EffectData data = effect.effectData;
            Vector3 from = data.start != Vector3.zero ? data.start : data.origin + Vector3.up * skyHeight;
            SkyBolt.Spawn(from, data.origin, Mathf.Clamp(0.15f * data.scale, 0.2f, 1f), 0.8f, 0.3f, 1f, boltColor);
        }
    }
}
