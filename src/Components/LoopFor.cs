using UnityEngine;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Components {
  /// <summary>Stops an effect's emitters once its duration (effectData.genericFloat when set) has elapsed, freezes<br/>
  /// its LightFlicker and FireFlicker components and fades each of its lights out over 0.5s.</summary>
  public class LoopFor : MonoBehaviour {
    public float duration = 1f;
    float age;
    bool stopped;

    void Start() {
      var effect = GetComponent<RoR2.EffectComponent>();
      // A positive genericFloat from the spawner overrides the authored duration; zero keeps it.
      if (effect && effect.effectData != null && effect.effectData.genericFloat > 0f) duration = effect.effectData.genericFloat;
    }

    void Update() {
      age += Time.deltaTime;
      // stopped makes the shutdown run once, so LightFade is never added twice.
      if (stopped || age < duration) return;
      stopped = true;
      foreach (var system in GetComponentsInChildren<ParticleSystem>())
        system.Stop(true, ParticleSystemStopBehavior.StopEmitting); // let particles in flight finish
      foreach (var flicker in GetComponentsInChildren<LightFlicker>()) flicker.enabled = false; // constant from here; wind-down below
      foreach (var fire in GetComponentsInChildren<FireFlicker>()) fire.enabled = false; // fade happens via LightFade below
      // LightFade reads the current intensity in Awake, so the fade starts from the value the
      // flicker last set.
      foreach (var light in GetComponentsInChildren<Light>())
        light.gameObject.AddComponent<LightFade>().duration = 0.5f;
    }
  }
}
