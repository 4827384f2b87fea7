using System.Collections.Generic;
using UnityEngine;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Components
{
    // A slash left hanging in the air after a blow, fading out quickly: either the path the
    // blade's tip took, or a canned slanted cut when there is no usable path.
    public class SlashArc : MonoBehaviour
    {
        private const float fade = 0.25f;
        // A traced path shorter than this is no slash yet.
        private const float minLength = 0.75f;
        private const float slantReach = 2.5f;
        private const int slantPoints = 12;

        private LineRenderer line;
        private float age;

        // Traces the blade tip's path since the given time, only the part in front of the
        // origin. False when the body has no blade trail or the path is still too short.
        public static bool Spawn(GameObject body, Vector3 origin, Vector3 forward, float since, bool fire)
        {
            BladeTrail blade = BladeTrail.Of(body);
            if (!blade)
            {
                return false;
            }

            List<Vector3> points = new List<Vector3>();
            float length = 0f;
            foreach ((float time, Vector3 point) in blade.path)
            {
                if (time < since || Vector3.Dot(point - origin, forward) < 0f)
                {
                    continue;
                }
                if (points.Count > 0)
                {
                    length += Vector3.Distance(points[points.Count - 1], point);
                }
                points.Add(point);
            }

            return points.Count >= 3 && length >= minLength && Create(points.ToArray(), fire);
        }

        // A flat half circle in front of the origin, leaning one way on even windows and the
        // other way on odd ones, so a combo's cuts cross.
        public static void SpawnSlanted(Vector3 origin, Vector3 forward, bool fire, int window)
        {
            Quaternion lean = Quaternion.LookRotation(forward) * Quaternion.AngleAxis(window % 2 == 0 ? 35f : -35f, Vector3.forward);
            Vector3[] points = new Vector3[slantPoints];
            for (int i = 0; i < slantPoints; i++)
            {
                float angle = Mathf.Lerp(-80f, 80f, i / (float)(slantPoints - 1));
                points[i] = origin + lean * (Quaternion.AngleAxis(angle, Vector3.up) * Vector3.forward * slantReach);
            }
            Create(points, fire);
        }

        private static bool Create(Vector3[] points, bool fire)
        {
            Material material = fire ? SasukeAssets.bladeTrailFireMaterial : SasukeAssets.bladeTrailMaterial;
            if (!material)
            {
                return false;
            }

            SlashArc arc = new GameObject("SasukeShippudenSlashArc").AddComponent<SlashArc>();
            LineRenderer line = arc.gameObject.AddComponent<LineRenderer>();
            line.useWorldSpace = true;
            line.positionCount = points.Length;
            line.SetPositions(points);
            line.sharedMaterial = material;
            // Thin at the start of the cut, widest where the blade ended.
            line.widthCurve = new AnimationCurve(new Keyframe(0f, 0.1f), new Keyframe(1f, 1f));
            line.widthMultiplier = 0.4f;
            line.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            arc.line = line;
            return true;
        }

        private void Update()
        {
            age += Time.deltaTime;
            float alpha = 1f - age / fade;
            if (alpha <= 0f)
            {
                Destroy(gameObject);
                return;
            }
            line.startColor = new Color(1f, 1f, 1f, alpha);
            line.endColor = new Color(1f, 1f, 1f, alpha);
        }
    }
}
