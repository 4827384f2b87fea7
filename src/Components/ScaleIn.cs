using UnityEngine;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Components {
  /// <summary>Eases an effect's transform from startScale up to its authored scale over the first duration seconds<br/>
  /// (ease-out), so the effect swells out instead of popping in at full size.</summary>
  public class ScaleIn : MonoBehaviour {
    public float duration = 0.2f;
    public float startScale = 0.35f;
    Vector3 fullScale;
    float age;

    /// <summary>
    /// Authored scale is captured before OnEnable first shrinks it.
    /// </summary>
    void Awake() { fullScale = transform.localScale; }

    void OnEnable() {
      age = 0f;
      Apply();
    }

    void Update() {
      // Once finished, the transform is left alone so others may rescale it.
      if (age >= duration) return;
      age += Time.deltaTime;
      Apply();
    }

    void Apply() {
      float t = Mathf.Clamp01(age / duration);
      // Out-quad: at t = 0.5 the factor is 0.75, so the scale is 0.35 + 0.65 × 0.75, about 0.84 of
      // full.
      transform.localScale = fullScale * Mathf.Lerp(startScale, 1f, 1f - (1f - t) * (1f - t)); // out-quad
    }
  }
}
