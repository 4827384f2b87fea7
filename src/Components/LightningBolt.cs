/*
 * Draws a jagged, crackling lightning line. Create builds a 10-point world-space LineRenderer from
 * the start point to the end point and draws it at once. Update ages the bolt, lowering alpha
 * linearly from 1 to 0 and destroying it at 0. Between those steps it redraws only after a random
 * gap of 28 to 52 ms. Redraw scatters the points sideways across the axis, and flickers the line's
 * visibility and width.
 */
using UnityEngine;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Components {
  /// <summary>Line-renderer lightning that re-jags every 40ms for a crackle, fading over its lifetime.<br/>
  /// Pass dark for the dark arc material.</summary>
  public class LightningBolt : MonoBehaviour {
    const int points = 10;
    const float interval = 0.04f;
    const float jag = 0.14f;
    Vector3 from, to;
    bool pinned;
    float width, lifetime, age, nextJump;
    Color color;
    LineRenderer line;

    public static void Create(Vector3 from, Vector3 to, float width, float lifetime, bool pinned = false, bool dark = false) {
      var material = dark ? SasukeAssets.darkArcMaterial : SasukeAssets.arcMaterial;
      if (!material) return;
      var bolt = new GameObject("SasukeShippudenLightningBolt").AddComponent<LightningBolt>();
      bolt.from = from;
      bolt.to = to;
      bolt.width = width;
      bolt.lifetime = lifetime;
      bolt.pinned = pinned;
      bolt.color = dark ? Color.white : new Color(0.8f, 0.92f, 1f);
      var line = bolt.gameObject.AddComponent<LineRenderer>();
      line.useWorldSpace = true;
      line.positionCount = points;
      line.sharedMaterial = material;
      line.widthCurve = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 0.35f));
      line.textureMode = LineTextureMode.Stretch;
      line.alignment = LineAlignment.View;
      line.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
      line.receiveShadows = false;
      bolt.line = line;
      bolt.Redraw(1f);
    }

    void Update() {
      age += Time.deltaTime;
      float alpha = 1f - age / lifetime;
      if (alpha <= 0f) { Destroy(gameObject); return; }
      if (age < nextJump) return;
      // Redraw gap is the interval of 0.04 s scaled by 0.7 to 1.3.
      nextJump = age + interval * UnityEngine.Random.Range(0.7f, 1.3f);
      Redraw(alpha);
    }

    void Redraw(float alpha) {
      var axis = to - from;
      // A zero-length axis falls back to up so the perpendicular frame below still exists.
      var direction = axis.sqrMagnitude > 0.0001f ? axis.normalized : Vector3.up;
      var side = Vector3.Cross(direction, UnityEngine.Random.onUnitSphere);
      // A random vector nearly parallel to the axis gives a near-zero cross product, so a fixed
      // one is used instead.
      side = side.sqrMagnitude > 0.0001f ? side.normalized : Vector3.Cross(direction, Vector3.right).normalized;
      var up = Vector3.Cross(direction, side);
      // Worked example: a 10 m bolt lets points stray up to 1.4 m along each perpendicular axis.
      var excursion = jag * axis.magnitude;
      for (int i = 0; i < points; i++) {
        float t = i / (float)(points - 1);
        // Pinned bolts use sin(πt), which keeps both ends on their points. Otherwise sin(πt/2)
        // keeps only the start fixed and lets the tip wander most.
        float envelope = pinned ? Mathf.Sin(t * Mathf.PI) : Mathf.Sin(t * Mathf.PI * 0.5f);
        var offset = (side * UnityEngine.Random.Range(-1f, 1f) + up * UnityEngine.Random.Range(-1f, 1f)) * excursion * envelope;
        line.SetPosition(i, from + axis * t + offset);
      }
      line.enabled = UnityEngine.Random.value < 0.85f; // occasional flicker
      line.widthMultiplier = width * UnityEngine.Random.Range(0.7f, 1.3f);
      line.startColor = new Color(color.r, color.g, color.b, alpha);
      // The far end is drawn at 60% of the current alpha.
      line.endColor = new Color(color.r, color.g, color.b, alpha * 0.6f);
    }
  }
}
