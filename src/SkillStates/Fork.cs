using SasukeShippudenMod.Survivors.SasukeShippuden.Components;
using UnityEngine;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.SkillStates
{
    /// <summary>
    /// One zigzag path of the forked lightning. It moves in big random jumps with only a small
    /// chance of firing each frame, so it trembles and flickers the way lightning does.
    /// Width behaves like lightning too: thick where it leaves the spear and thin at the tips,
    /// so the cast reads as current branching off rather than four separate rings.
    /// </summary>
    internal class Fork
    {
        /// <summary>
        /// Fork.at and the parent lookup in Draw both rely on this count: onParent 0.5 maps to
        /// point 8 of 0 to 16.
        /// </summary>
        private const int points = 17;
        private static readonly AnimationCurve taper = new AnimationCurve(
            new Keyframe(0f, 1f),
            new Keyframe(0.65f, 0.75f),
            new Keyframe(1f, 0.1f));

        private static readonly Color haloColor = new Color(0.4f, 0.72f, 1f);

        public LineRenderer line;
        public LineRenderer halo;
        public Vector3 origin;
        public Vector3 end;
        public float width;
        public float appear;
        public float die;
        public float grow = 0.06f;
        public float roughness = 0.22f;
        /// <summary>
        /// float.MaxValue means the fork is unbounded. Branch tests for it to tell whether Straight
        /// was applied, so the children of a straight fork are straight too.
        /// </summary>
        public float maxPush = float.MaxValue;
        public float shown = 0.88f;
        public float jitter = 0.25f;

        // The actual drawn positions at the latest redraw. Branches start from these so they
        // leave exactly where the part of the spark already on screen is.
        public readonly Vector3[] at = new Vector3[points];
        public Fork parent;
        public float onParent;

        public static Fork Make(Transform owner, Vector3 origin, Vector3 end,
            float width, float appear, float die)
        {
            var branch = new Fork();
            branch.line = Jag.Line(owner, "Fork", SasukeAssets.spearCoreMaterial, points);
            branch.origin = origin;
            branch.end = end;
            branch.width = width;
            branch.appear = appear;
            branch.die = die;
            branch.line.widthCurve = taper;
            return branch;
        }

        public static Fork Spike(Transform owner, Vector3 origin, Vector3 end,
            float width, float appear, float die, bool halo)
        {
            var branch = Make(owner, origin, end, width, appear, die);
            branch.Straight(halo ? owner : null);
            return branch;
        }

        /// <summary>
        /// Goes straight to the end and only wiggles about the way; a bybranch is that little
        /// a part of the spark that it must not pull its own line sideways before it has even
        /// drawn itself.
        /// </summary>
        private void Straight(Transform haloOwner)
        {
            roughness = 0.05f;
            // Bound grows with width: a 0.55 trunk may stray 0.175 from its line.
            maxPush = 0.12f + 0.1f * width;
            shown = 0.97f;
            jitter = 0.08f;

            if (haloOwner)
            {
                halo = Jag.Line(haloOwner, "Halo", SasukeAssets.spearGlowMaterial, points);
                halo.widthCurve = taper;
            }
        }

        /// <summary>
        /// Leaves the line at a point along its own length and runs off at an angle, so each
        /// split produces more, thinner forks rather than the same number again.
        /// </summary>
        public Fork Branch(Transform owner, float along, float degrees, float lengthShare,
            float widthShare = 0.6f)
        {
            Vector3 way = end - origin;
            Vector3 point = Vector3.Lerp(origin, end, along);
            Vector3 tip = point
                + Jag.Off(way, degrees) * (way.magnitude * lengthShare);

            var branch = Make(owner, point, tip, width * widthShare,
                appear + grow * along, Mathf.Lerp(appear, die, Random.Range(0.6f, 0.95f)));
            branch.parent = this;
            branch.onParent = along;
            branch.grow = grow;

            if (maxPush < float.MaxValue)
            {
                // A halo only passes down while the width stays above 0.2. A 0.55 trunk's 0.33
                // bough keeps it, and that bough's 0.18 twig does not.
                branch.Straight(halo && branch.width > 0.2f ? owner : null);
            }

            return branch;
        }

        public void Draw(float age, float alpha, Color color)
        {
            // The halo is hidden together with the line, so neither lingers outside [appear, die).
            if (age < appear || age >= die || alpha <= 0f)
            {
                line.enabled = false;
                if (halo)
                {
                    halo.enabled = false;
                }

                return;
            }

            // This reads the parent's positions from this redraw, so a parent must be drawn before
            // its children in the same pass.
            Vector3 start = parent != null
                ? parent.at[Mathf.RoundToInt(onParent * (points - 1))]
                : origin;

            // Spans one small step and grows along it rather than being stretched over the
            // whole way from the start: when the bit that reaches an enemy is followed by the
            // rest unreeling, the rest of the fork throws its zigzag aside for a moment.
            Vector3 way = end - origin;
            // The fork reaches full length over grow seconds: with grow 0.06, it is half length at
            // 0.03s.
            float span = Mathf.Clamp01((age - appear) / grow);
            // The end is start plus the fork's original way, so it keeps its direction and length
            // while its root rides the parent.
            Jag.Fill(at, start, start + way * span, roughness, null, 0, maxPush);
            line.SetPositions(at);
            // The fork shows on only about shown of the redraws; this is what makes it flicker.
            line.enabled = Random.value < shown;

            // This ramps down over the last 0.12s: with 0.06s left, alpha halves and width is at
            // 0.75.
            float fill = Mathf.Clamp01((die - age) / 0.12f);
            // With jitter 0.25, width varies between 0.75 and 1.2 times the set width.
            line.widthMultiplier = width * Random.Range(1f - jitter,
                1f + jitter * 0.8f) * Mathf.Lerp(0.5f, 1f, fill);
            line.startColor = new Color(color.r, color.g, color.b, alpha * fill);
            line.endColor = new Color(color.r, color.g, color.b, alpha * fill * 0.6f);

            if (halo)
            {
                halo.SetPositions(at);
                // Tied to the line so the halo flickers in step with it.
                halo.enabled = line.enabled;
                halo.widthMultiplier = width * 2.4f * Mathf.Lerp(0.5f, 1f, fill);
                halo.startColor = new Color(haloColor.r, haloColor.g, haloColor.b,
                    0.55f * alpha * fill);
                halo.endColor = new Color(haloColor.r, haloColor.g, haloColor.b,
                    0.2f * alpha * fill);
            }
        }
    }
}
