/*
 * Supplies the Sasuke actor for the Kizuna valley scene. Register gives KizunaValley a factory
 * under "Shippuden". The constructor sets the chidori prefab held at "ChidoriPoint" and a pale
 * blue glow. The overrides add sounds, lightning bolts and burst effects for each phase, with
 * Holding throttled through nextArc.
 */
using KizunaMod;
using RoR2;
using SasukeShippudenMod.Survivors.SasukeShippuden;
using SasukeShippudenMod.Survivors.SasukeShippuden.Components;
using UnityEngine;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Bonds
{
    public class SasukeValley : KizunaValleyActor
    {
        /// <summary>
        /// Met resets this, so the first Holding call after meeting draws arcs at once.
        /// </summary>
        float nextArc;
        const float arcInterval = 0.05f;

        internal static void Register()
        {
            KizunaValley.Register("Shippuden", false, () => new SasukeValley());
        }

        public SasukeValley()
        {
            handChild = "ChidoriPoint";
            jutsuPrefab = SasukeAssets.chidoriPrefab;
            jutsuScale = 0.8f;
            jutsuGrowth = 1f;
            glow = new Color(0.6f, 0.8f, 1f);
        }

        protected override GameObject MakeModel()
        {
            return ModelOf(BodyCatalog.FindBodyPrefab("SasukeShippudenBody"));
        }

        protected override void Formed() { Sound(SasukeSounds.bladeCrackle); }
        protected override void Met() { Sound(SasukeSounds.kirinCast); nextArc = 0f; }
        /// <summary>
        /// At most every 0.05 seconds, draws one bolt from hand to core and one outward arc. The
        /// arc radius runs from 0.5 to 1.2 with share, so share 0.5 gives 0.85, times character
        /// scale.
        /// </summary>
        protected override void Holding(float share)
        {
            if (Time.time < nextArc) return;
            nextArc = Time.time + arcInterval;
            float scale = stage.CharacterScale;
            var core = stage.Core;
            LightningBolt.Create(Hand(), core, 0.04f * scale, 0.08f, true, false);
            float radius = Mathf.Lerp(0.5f, 1.2f, share) * scale;
            LightningBolt.Create(core, core + Random.onUnitSphere * radius,
                (0.03f + 0.05f * share) * scale, 0.1f, false, false);
        }

        protected override void Burst()
        {
            float scale = stage.CharacterScale;
            var core = stage.Core;
            Effect(SasukeAssets.chidoriBurstEffect, core, 1.5f * scale, default, false);
            // Six bolts fly out to random points 1.5 to 3 units away, scaled by character size.
            for (int i = 0; i < 6; i++)
                LightningBolt.Create(core, core + Random.onUnitSphere * Random.Range(1.5f, 3f) * scale,
                    0.12f * scale, 0.3f, false, false);
            Sound(SasukeSounds.chidoriBlast);
        }

        protected override void Puff(Vector3 at, float size)
        {
            Effect(SasukeAssets.chidoriBurstEffect, at, 0.7f * size, default, false);
        }
    }
}
