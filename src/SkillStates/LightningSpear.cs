using System.Collections.Generic;
using RoR2;
using SasukeShippudenMod.Survivors.SasukeShippuden.Components;
using UnityEngine;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.SkillStates
{
    /// <summary>
    /// The Chidori: pale lightning drives straight out from the blade toward the crosshair.
    /// Targets standing in its path flash as it passes them, and it bursts where it ends.
    /// </summary>
    public class LightningSpear : MonoBehaviour
    {
        private const int points = 65;
        private const int arcPoints = 17;

        /// <summary>How long the spear takes to reach its destination.</summary>
        private const float extend = 0.1f;

        /// <summary>How long it stays at full length before fading.</summary>
        private const float hold = 0.38f;

        /// <summary>
        /// Holds full alpha to 0.38s, then fades linearly until it is destroyed at 0.85s.
        /// </summary>
        private const float lifetime = 0.85f;
        /// <summary>
        /// The zigzag is reshaped about 25 times a second, regardless of frame rate.
        /// </summary>
        private const float redrawInterval = 0.04f;

        /// <summary>Keeps it at the blade when barely anything has gone out.</summary>
        private const float spearPush = 0.05f;
        private const float arcPush = 0.35f;
        /// <summary>
        /// At most four targets flash. Further ones along the path get no flash.
        /// </summary>
        private const int maxFlashes = 4;

        private static readonly Color coreColor = new Color(0.9f, 0.97f, 1f);
        private static readonly Color glowColor = new Color(0.4f, 0.72f, 1f);
        private static readonly Color hazeColor = new Color(0.25f, 0.5f, 1f);

        /// <summary>
        /// Returns the closest point on the segment, clamped to its ends. From (0,0,0) to (10,0,0)
        /// with point (3,5,0), it gives (3,0,0). A segment shorter than 0.01 returns from.
        /// </summary>
        public static Vector3 Nearest(Vector3 from, Vector3 to, Vector3 point)
        {
            Vector3 along = to - from;
            float share = along.sqrMagnitude > 0.0001f
                ? Mathf.Clamp01(Vector3.Dot(point - from, along) / along.sqrMagnitude) : 0f;
            return from + along * share;
        }

        private readonly Vector3[] channel = new Vector3[points];
        private readonly Vector3[] drawn = new Vector3[points];
        private readonly Vector3[] arcAt = new Vector3[arcPoints];
        private readonly List<KeyValuePair<float, Vector3>> flashes = new List<KeyValuePair<float, Vector3>>();

        private Transform hand;
        private Vector3 from;
        private Vector3 to;
        private Vector3 way;
        private float thickness;
        private float burstRadius;
        private LineRenderer core;
        private LineRenderer glow;
        private LineRenderer haze;
        private LineRenderer[] arcs;
        private Light[] lights;
        private float age;
        private float nextRedraw;
        private bool burst;

        public static void Create(Transform hand, Vector3 from, Vector3 to, int heat,
            float burstRadius, GameObject owner = null)
        {
            // Without both materials nothing is made, not even the burst at the blade.
            if (!SasukeAssets.spearCoreMaterial || !SasukeAssets.spearGlowMaterial)
            {
                return;
            }

            var spear = new GameObject("SasukeShippudenLightningSpear")
                .AddComponent<LightningSpear>();
            spear.hand = hand;
            spear.from = from;
            spear.to = to;
            spear.way = (to - from).normalized;
            spear.burstRadius = burstRadius;
            // Heat 0 gives 0.9, heat 30 gives 1.26, and heat 60 or more caps at 1.62.
            spear.thickness = 0.9f * (1f + Mathf.Min(heat, 60) / 60f * 0.8f);
            spear.Build(owner);

            if (SasukeAssets.chidoriBurstEffect)
            {
                EffectManager.SpawnEffect(SasukeAssets.chidoriBurstEffect,
                    new EffectData { origin = from, scale = 1f }, false);
            }
        }

        private void Build(GameObject owner)
        {
            haze = Jag.Line(transform, "Haze", SasukeAssets.spearGlowMaterial, points);
            glow = Jag.Line(transform, "Glow", SasukeAssets.spearGlowMaterial, points);
            core = Jag.Line(transform, "Core", SasukeAssets.spearCoreMaterial, points);
            // Half width at the blade, full by 5% along, slightly wider at 86%, pinched to 0.15 at
            // the tip.
            AnimationCurve curve = new AnimationCurve(
                new Keyframe(0f, 0.5f),
                new Keyframe(0.05f, 1f),
                new Keyframe(0.86f, 1.1f),
                new Keyframe(1f, 0.15f));
            glow.widthCurve = haze.widthCurve = curve;
            core.widthCurve = curve;

            arcs = new LineRenderer[6];
            for (int i = 0; i < arcs.Length; i++)
            {
                arcs[i] = Jag.Line(transform, "Arc", SasukeAssets.spearCoreMaterial, arcPoints);
            }

            // Flashes are scheduled once, from the cast-time line. Later moves of the blade do not
            // change them.
            Pierce(owner, Vector3.Distance(from, to));

            lights = new Light[2];
            for (int i = 0; i < lights.Length; i++)
            {
                GameObject node = new GameObject("Light");
                node.transform.SetParent(transform, false);
                // Lights sit at 30% and 75% along and stay dark until the spear's time reaches
                // them.
                node.transform.position = Vector3.Lerp(from, to, 0.3f + 0.45f * i);
                Light light = node.AddComponent<Light>();
                light.type = LightType.Point;
                light.color = new Color(0.55f, 0.78f, 1f);
                light.range = 11f * thickness;
                light.intensity = 0f;
                light.shadows = LightShadows.None;
                lights[i] = light;
            }
        }

        /// <summary>
        /// It keeps going through whatever it hits, so everything standing in its path lights
        /// up rather than only whatever the crosshair happened to be on.
        /// </summary>
        private void Pierce(GameObject owner, float length)
        {
            // With no owner the team is None, for the friendly-fire check below.
            TeamIndex team = owner ? TeamComponent.GetObjectTeam(owner) : TeamIndex.None;
            HashSet<HealthComponent> struck = new HashSet<HealthComponent>();
            // A 1.4-radius sphere over the whole length can hit several hurtboxes of one body. The
            // set keeps each health component to one flash.
            foreach (RaycastHit hit in Physics.SphereCastAll(from, 1.4f, way, length,
                LayerIndex.entityPrecise.mask, QueryTriggerInteraction.Collide))
            {
                HurtBox box = hit.collider ? hit.collider.GetComponent<HurtBox>() : null;
                HealthComponent health = box ? box.healthComponent : null;
                if (!health || !health.alive || !health.body || !struck.Add(health))
                {
                    continue;
                }

                if (!FriendlyFireManager.ShouldDirectHitProceed(health, team))
                {
                    continue;
                }

                Vector3 point = health.body.corePosition;
                // A target's flash fires at extend times its share of the way: halfway along, that
                // is 0.05s. The divisor is at least 1 so a very short spear never divides by zero.
                float share = Mathf.Clamp01(Vector3.Dot(point - from, way) / Mathf.Max(1f, length));
                if (flashes.Count < maxFlashes)
                {
                    flashes.Add(new KeyValuePair<float, Vector3>(extend * share, point));
                }
            }
        }

        private void Burst()
        {
            burst = true;
            if (SasukeAssets.eisoBlastEffect)
            {
                EffectManager.SpawnEffect(SasukeAssets.eisoBlastEffect,
                    new EffectData { origin = to, scale = burstRadius }, false);
            }

            ShakeEmitter.CreateSimpleShakeEmitter(to,
                new Wave { amplitude = 3.5f, frequency = 24f, cycleOffset = 0f }, 0.45f, 50f, true);
        }

        private void Update()
        {
            age += Time.deltaTime;
            // Destroying this object takes its lines and lights with it.
            if (age >= lifetime)
            {
                Destroy(gameObject);
                return;
            }

            // This runs once at 0.1s, when the eased share reaches 1 and the spear is at full
            // length.
            if (!burst && age >= extend)
            {
                Burst();
            }

            // The loop goes backwards so RemoveAt does not skip entries.
            for (int i = flashes.Count - 1; i >= 0; i--)
            {
                if (age >= flashes[i].Key)
                {
                    if (SasukeAssets.eisoBranchEffect)
                    {
                        EffectManager.SpawnEffect(SasukeAssets.eisoBranchEffect,
                            new EffectData { origin = flashes[i].Value }, false);
                    }

                    flashes.RemoveAt(i);
                }
            }

            // Flashes and the burst are checked every frame; only the redraw is throttled.
            if (age < nextRedraw)
            {
                return;
            }

            nextRedraw = age + redrawInterval;
            Redraw();
        }

        /// <summary>
        /// Moves its own start up to the blade every redraw, so it rides along with an idle
        /// pose rather than being projected from wherever the hand was the instant it was cast.
        /// </summary>
        private void Redraw()
        {
            if (hand)
            {
                from = hand.position;
            }

            // Ease-out: at age 0.05, t is 0.5 and share is 0.75.
            float share = 1f - Mathf.Pow(1f - Mathf.Clamp01(age / extend), 2f);
            float length = Vector3.Distance(from, to);

            // The channel runs from the blade to the target point with only a slight zigzag,
            // so at full reach the end is a straight shot at the target.
            Jag.Fill(channel, from, to, 0.05f,
                null, 0, spearPush * thickness);

            // The line is not allowed to cover a point that is not there yet.
            int extended = Mathf.RoundToInt(share * (points - 1));
            for (int i = 0; i < points; i++)
            {
                // Points past the reached index collapse onto it. With share 0.75, points 48 to 64
                // all sit at point 48.
                drawn[i] = channel[Mathf.Min(i, extended)];
            }

            // Fewer than three reached points leave nothing worth drawing.
            bool tracing = extended >= 2;
            core.enabled = glow.enabled = haze.enabled = tracing;

            // The width is 1.35 times normal until 0.1s, then eases back to normal by 0.2s.
            float swell = age < 0.2f ? Mathf.Lerp(1.35f, 1f,
                Mathf.Clamp01((age - extend) / extend)) : 1f;
            // Fade is 1 until 0.38s and 0 at 0.85s; at 0.615s it is 0.5.
            float fade = age < hold ? 1f : 1f - (age - hold) / (lifetime - hold);
            float flicker = Random.Range(0.85f, 1f);
            float swollen = thickness * swell * Mathf.Lerp(0.6f, 1f, fade);

            Paint(core, drawn, 0.85f * swollen * Random.Range(0.94f, 1.08f), coreColor,
                fade * flicker, Mathf.Clamp01(0.3f / length));
            Paint(glow, drawn, 1.5f * swollen, glowColor, 0.4f * fade * flicker,
                Mathf.Clamp01(1.5f / length));
            Paint(haze, drawn, 2.8f * swollen, hazeColor, 0.1f * fade,
                Mathf.Clamp01(3.5f / length));

            foreach (LineRenderer arc in arcs)
            {
                // Each arc is skipped on about a quarter of the redraws.
                if (!tracing || Random.value > 0.75f)
                {
                    arc.enabled = false;
                    continue;
                }

                // Short stretches of the part already drawn, so they read as current escaping
                // the spear rather than a second spear running along an axis of its own.
                float startShare = Random.Range(0f, 0.8f) * share;
                // Capped at share, so an arc never runs ahead of the spear's tip.
                float endShare = Mathf.Min(share, startShare + Random.Range(0.08f, 0.25f));
                Jag.Fill(arcAt, Vector3.Lerp(from, to, startShare),
                    Vector3.Lerp(from, to, endShare), 0.25f, null, 0,
                    arcPush * thickness);
                Paint(arc, arcAt, 0.12f * swollen, coreColor, 0.85f * fade * flicker, 0.05f);
                arc.enabled = true;
            }

            for (int i = 0; i < lights.Length; i++)
            {
                // Light 0 comes on at 0.03s and light 1 at 0.075s.
                lights[i].intensity = age >= extend * (0.3f + 0.45f * i)
                    ? 4f * thickness * fade * flicker * swell : 0f;
            }
        }

        /// <summary>
        /// Width and transparency are both set by hand rather than going through the curve and
        /// the gradient that shape a lightning bolt, because those pin the ends to the placed
        /// width: with them, a bolt that is still being drawn has a thin bit on top of the spear
        /// and otherwise still looks the full length of the way there.
        /// </summary>
        private static void Paint(LineRenderer line, Vector3[] positions, float width,
            Color color, float alpha, float fadeIn)
        {
            line.SetPositions(positions);
            line.widthMultiplier = width;

            // Alpha is 0 at the blade, full at fadeIn, 0.85 of full at 96%, and 0 at the tip.
            Gradient gradient = new Gradient();
            gradient.SetKeys(new[]
            {
                new GradientColorKey(color, 0f),
                new GradientColorKey(color, 1f),
            }, new[]
            {
                new GradientAlphaKey(0f, 0f),
                new GradientAlphaKey(alpha, fadeIn),
                new GradientAlphaKey(alpha * 0.85f, 0.96f),
                new GradientAlphaKey(0f, 1f),
            });
            line.colorGradient = gradient;
        }
    }
}
