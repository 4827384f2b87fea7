using UnityEngine;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Components {
  /// <summary>Flickers the Light on its GameObject every frame to a random share (min to max) of its authored intensity.<br/>
  /// AddTo(prefab) attaches one to every Light in an effect prefab.</summary>
  public class LightFlicker : MonoBehaviour {
    public float min = 0.45f;
    public float max = 1.4f;
    Light lightSource;
    float intensity;

    /// <summary>
    /// Intensity is read once, so each frame's random value multiplies the authored base, not the
    /// last result.
    /// </summary>
    void Awake() { lightSource = GetComponent<Light>(); intensity = lightSource ? lightSource.intensity : 0f; }

    void Update() {
      // A fresh draw each frame; with defaults the light swings from 0.45 to 1.4 times its base.
      if (lightSource) lightSource.intensity = intensity * Random.Range(min, max);
    }

    public static void AddTo(GameObject prefab) {
      if (!prefab) return;
      foreach (var light in prefab.GetComponentsInChildren<Light>(true))
        light.gameObject.AddComponent<LightFlicker>();
    }
  }
}
