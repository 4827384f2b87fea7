/*
 * Sasuke's actor for the KizunaValley scene: the constructor sets the hand child, Chidori prefab
 * and glow, and Register supplies the factory. The base class calls the overrides as the scene
 * advances; here they play sounds, throttle arcs while holding and throw a burst of bolts.
 */
using KizunaMod;
using RoR2;
using UnityEngine;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Bonds
{
    public class SasukeValley : KizunaValleyActor
    {
        private const float arcInterval = 0.05f;
        private float nextArc;

        public SasukeValley()
        {
            handChild = "ChidoriPoint";
            jutsuPrefab = SasukeAssets.chidoriPrefab;
            jutsuScale = 0.8f;
            jutsuGrowth = 1f;
            glow = new Color(0.6f, 0.8f, 1f);
        }

        internal static void Register() => KizunaValley.Register("Shippuden", false, () => new SasukeValley());

        protected override GameObject MakeModel() =>
            ModelOf(BodyCatalog.FindBodyPrefab("SasukeShippudenBody"));

        protected override void Formed() => Sound(SasukeSounds.bladeCrackle);
        /// <summary>
        /// Resetting nextArc lets the first arc in Holding fire at once.
        /// </summary>
        protected override void Met() { Sound(SasukeSounds.kirinCast); nextArc = 0f; }

        protected override void Holding(float share)
        {
            // Throttled by Time.time to one pair of arcs per 0.05 s.
            if (Time.time < nextArc) return;
            nextArc = Time.time + arcInterval;
            float scale = stage.CharacterScale;
            Vector3 core = stage.Core;
            LightningBolt.Create(Hand(), core, 0.04f * scale, 0.08f, true, false);
            // Lerp clamps share, so the spray radius stays between 0.5 and 1.2 before
            // CharacterScale, and bolt life grows with share.
            float r = Mathf.Lerp(0.5f, 1.2f, share) * scale;
            LightningBolt.Create(core, core + Random.onUnitSphere * r,
                (0.03f + arcInterval * share) * scale, 0.1f, false, false);
        }

        protected override void Burst()
        {
            float scale = stage.CharacterScale;
            Vector3 core = stage.Core;
            Effect(SasukeAssets.chidoriBurstEffect, core, 1.5f * scale);
            // Six bolts of random length 1.5 to 3, scaled like the rest.
            for (int i = 0; i < 6; i++)
                LightningBolt.Create(core, core + Random.onUnitSphere * Random.Range(1.5f, 3f) * scale,
                    0.12f * scale, 0.3f, false, false);
            Sound(SasukeSounds.chidoriBlast);
        }

        protected override void Puff(Vector3 at, float size) =>
            Effect(SasukeAssets.chidoriBurstEffect, at, 0.7f * size);
    }
}
