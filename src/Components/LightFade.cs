using UnityEngine;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Components {
  /// <summary>Fades the Light on its GameObject to zero over duration. Attach directly on an effect prefab,<br/>
  /// or AddTo(prefab, duration) for every Light in it.</summary>
  public class LightFade : MonoBehaviour {
    Light lightSource;
    float intensity;
    float age;
    public float duration = 0.3f;

    /// <summary>
    /// The authored intensity is read once; OnEnable restores it so a pooled effect starts bright
    /// again.
    /// </summary>
    void Awake() { lightSource = GetComponent<Light>(); intensity = lightSource ? lightSource.intensity : 0f; }
    void OnEnable() { age = 0f; if (lightSource) lightSource.intensity = intensity; }
    void Update() {
      age += Time.deltaTime;
      // Clamping holds the light at zero after the duration instead of going negative; the
      // component itself stays.
      if (lightSource) lightSource.intensity = intensity * Mathf.Clamp01(1f - age / duration);
    }

    public static void AddTo(GameObject prefab, float duration) {
      if (!prefab) return;
      foreach (var light in prefab.GetComponentsInChildren<Light>(true))
        light.gameObject.AddComponent<LightFade>().duration = duration;
    }
  }
}
