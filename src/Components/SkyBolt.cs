using UnityEngine;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Components
{
    // One jagged bolt between two points, drawn once and fading over its lifetime.
    public class SkyBolt : MonoBehaviour
    {
        private LineRenderer line;
        private Color color;
        private float lifetime, age;

        // width in metres; jag is how far, in metres, the bolt wanders off its straight line;
        // brightness scales the colour.
        public static void Spawn(Vector3 from, Vector3 to, float width, float jag, float lifetime, float brightness, Color color)
        {
            Material material = SasukeAssets.arcMaterial;
            if (!material)
            {
                return;
            }

            SkyBolt bolt = new GameObject("SasukeShippudenSkyBolt").AddComponent<SkyBolt>();
            bolt.lifetime = lifetime;
            bolt.color = new Color(color.r * brightness, color.g * brightness, color.b * brightness);

            // A point every 1.5 m or so, at least 4, at most 24.
            int points = Mathf.Clamp(Mathf.CeilToInt(Vector3.Distance(from, to) / 1.5f) + 1, 4, 24);
            Vector3 direction = (to - from).normalized;
            LineRenderer line = bolt.gameObject.AddComponent<LineRenderer>();
            line.useWorldSpace = true;
            line.positionCount = points;
            line.sharedMaterial = material;
            line.widthMultiplier = width;
            line.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            for (int i = 0; i < points; i++)
            {
                float t = i / (float)(points - 1);
                // Both ends stay put; the middle wanders the most.
                Vector3 offset = Vector3.Cross(direction, Random.onUnitSphere) * jag * Mathf.Sin(t * Mathf.PI);
                line.SetPosition(i, Vector3.Lerp(from, to, t) + offset);
            }
            bolt.line = line;
            bolt.Fade(1f);
        }

        private void Update()
        {
            age += Time.deltaTime;
            float alpha = 1f - age / lifetime;
            if (alpha <= 0f)
            {
                Destroy(gameObject);
                return;
            }
            Fade(alpha);
        }

        private void Fade(float alpha)
        {
            line.startColor = new Color(color.r, color.g, color.b, alpha);
            line.endColor = new Color(color.r, color.g, color.b, alpha);
        }
    }
}
