using UnityEngine;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Components
{
    // Jagged arcs crackling on an object, drawn with line renderers in its local space, so they
    // follow it and grow with its scale. They are re-jagged every interval; a positive lifetime
    // fades them out over that time, a negative one keeps them going.
    public class LightningArcs : MonoBehaviour
    {
        // Sphere: arcs leap out from the centre in any direction. Segment: arcs run along the
        // object's local up axis, one unit long, centred on it (a blade).
        public enum Shape
        {
            Segment,
            Sphere
        }

        public Shape shape;
        public int count = 4;
        public float reachMin = 0.3f;
        public float reachMax = 0.8f;
        public float width = 0.03f;
        public float lifetime = -1f;
        public float interval = 0.05f;
        public Material material;
        public Color color = new Color(0.8f, 0.92f, 1f);

        private const int points = 6;
        private LineRenderer[] arcs;
        private float age, nextJump;

        private void Start()
        {
            if (!material)
            {
                enabled = false;
                return;
            }

            arcs = new LineRenderer[count];
            for (int i = 0; i < count; i++)
            {
                GameObject go = new GameObject("Arc");
                go.transform.SetParent(transform, false);
                LineRenderer line = go.AddComponent<LineRenderer>();
                line.useWorldSpace = false;
                line.positionCount = points;
                line.sharedMaterial = material;
                line.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                arcs[i] = line;
            }
            Redraw(1f);
        }

        private void Update()
        {
            age += Time.deltaTime;
            float alpha = lifetime > 0f ? 1f - age / lifetime : 1f;
            if (alpha <= 0f)
            {
                // The arcs are done; the object they sit on lives on by its own timer.
                foreach (LineRenderer line in arcs)
                {
                    Destroy(line.gameObject);
                }
                enabled = false;
                return;
            }

            if (age >= nextJump)
            {
                nextJump = age + interval;
                Redraw(alpha);
            }
        }

        private void Redraw(float alpha)
        {
            foreach (LineRenderer line in arcs)
            {
                Vector3 from = Vector3.zero;
                Vector3 direction = Random.onUnitSphere;
                if (shape == Shape.Segment)
                {
                    from = Vector3.up * Random.Range(-0.5f, 0.5f);
                    direction = Random.value < 0.5f ? Vector3.up : Vector3.down;
                }

                Vector3 axis = direction * Random.Range(reachMin, reachMax);
                for (int i = 0; i < points; i++)
                {
                    float t = i / (float)(points - 1);
                    // A random sideways push, largest mid-arc and none at the ends.
                    Vector3 jag = Vector3.Cross(direction, Random.onUnitSphere) * axis.magnitude * 0.3f * Mathf.Sin(t * Mathf.PI);
                    line.SetPosition(i, from + axis * t + jag);
                }
                line.widthMultiplier = width * transform.lossyScale.x;
                line.startColor = new Color(color.r, color.g, color.b, alpha);
                line.endColor = new Color(color.r, color.g, color.b, alpha * 0.5f);
            }
        }
    }
}
