// Stand-in for the KizunaMod framework's KizunaCombos: the combo geometry both halves share, not the real framework.
using UnityEngine;

namespace KizunaMod
{
    /// <summary>
    /// Where things stand and when they happen in a combo, worked out the same way for both
    /// halves from the combo's table, its target and its forward.
    /// </summary>
    public static partial class KizunaCombos
    {
        /// <summary>Kunai i of the cage: round(kunaiCount) of them on a ring of ringRadius around the target, the first straight ahead.</summary>
        public static Vector3 CageKunai(KizunaCombo combo, Vector3 target, Vector3 forward, int i)
        {
            int count = Mathf.Max(1, Mathf.RoundToInt(combo["kunaiCount"]));
            return target + Quaternion.AngleAxis(360f * i / count, Vector3.up) * forward * combo["ringRadius"];
        }

        /// <summary>
        /// Where cut k ends, cutRadius from the target: each cut crosses over the target to about
        /// the opposite side, turned a further 180/cutCount degrees, so the chain winds round it.
        /// Cut 0 ends straight ahead.
        /// </summary>
        public static Vector3 HawkCutEnd(KizunaCombo combo, Vector3 target, Vector3 forward, int k)
        {
            float turn = 180f + 180f / Mathf.Max(1, Mathf.RoundToInt(combo["cutCount"]));
            return target + Quaternion.AngleAxis(turn * k, Vector3.up) * forward * combo["cutRadius"];
        }

        /// <summary>
        /// How far along forward the wave's front is, t seconds after it starts: it rolls at an
        /// even pace from the stand point (-standDistance) to radius past the target by burst.
        /// </summary>
        public static float GoemonFront(KizunaCombo combo, float t)
        {
            float start = -combo["standDistance"];
            float span = Mathf.Max(0.1f, combo["burst"] - combo["wave"]);
            return start + (combo.radius - start) * Mathf.Clamp01(t / span);
        }

        /// <summary>The top of the water dragon's climb, over the target.</summary>
        public static Vector3 IceDragonApex(KizunaCombo combo, Vector3 target, Vector3 forward)
        {
            return target + Vector3.up * (1.2f * combo.radius);
        }

        /// <summary>Kirin's clouds, 2.2 radii over the target.</summary>
        public static Vector3 WaterKirinClouds(KizunaCombo combo, Vector3 target, Vector3 forward)
        {
            return target + Vector3.up * (2.2f * combo.radius);
        }

        /// <summary>The number of ice mirrors: round(mirrors), at least one.</summary>
        public static int HakuMirrorCount(KizunaCombo combo)
        {
            return Mathf.Max(1, Mathf.RoundToInt(combo["mirrors"]));
        }

        /// <summary>Mirror i, standing on a ring of mirrorRadius around the target, its middle a metre up.</summary>
        public static Vector3 HakuMirror(KizunaCombo combo, Vector3 target, Vector3 forward, int i)
        {
            float angle = 360f * i / HakuMirrorCount(combo);
            return target + Quaternion.AngleAxis(angle, Vector3.up) * forward * combo["mirrorRadius"] + Vector3.up;
        }

        /// <summary>The time of bounce k (0 to the mirror count): one bounceGap after the breath, then every bounceGap.</summary>
        public static float FireballBounce(KizunaCombo combo, int k)
        {
            return combo["breath"] + combo["bounceGap"] * (k + 1);
        }

        /// <summary>The mirror hit at bounce k: the ball crosses the ring, about half of it round each time.</summary>
        public static int FireballMirror(KizunaCombo combo, int k)
        {
            int n = HakuMirrorCount(combo);
            return k * (n / 2 + 1) % n;
        }
    }
}
