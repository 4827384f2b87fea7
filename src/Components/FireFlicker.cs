using UnityEngine;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Components {
  /// <summary>Fire behavior: every Light in the effect prefab bounces on smoothed noise (0.75-1.15×) so lit ground<br/>
  /// breathes instead of pulsing; once the effect's own duration (<see cref="lifetime"/>) runs out, all lights<br/>
  /// fade out over the last <see cref="fadeOut"/> seconds. Set lifetime to 0 or less for permanent fires.</summary>
  public class FireFlicker : MonoBehaviour {
    public float lifetime;
    public float fadeOut = 0.6f;
    Light[] lights;
    float[] intensities;
    float seed, age;

    void Awake() {
      lights = GetComponentsInChildren<Light>(true);
      intensities = new float[lights.Length];
      for (int i = 0; i < lights.Length; i++) intensities[i] = lights[i].intensity;
      // A per-instance seed keeps neighbouring fires from breathing in step.
      seed = Random.value * 100f;
    }

    void OnEnable() { age = 0f; }

    void Update() {
      age += Time.deltaTime;
      // With lifetime 2 and fadeOut 0.6, lights stay full until 1.4 s and reach zero at 2 s.
      float fade = lifetime > 0f ? Mathf.Clamp01((lifetime - age) / fadeOut) : 1f;
      // Perlin output in 0 to 1 maps to 0.75 to 1.15, at twelve noise units per second.
      float flicker = 0.75f + 0.4f * Mathf.PerlinNoise(seed, Time.time * 12f);
      for (int i = 0; i < lights.Length; i++)
        if (lights[i]) lights[i].intensity = intensities[i] * fade * flicker;
    }
  }
}
