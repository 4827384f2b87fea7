/*
 * Leaves a fading ghost of a body's current pose. Spawn bakes each visible skinned mesh of the
 * body's model into a new static Mesh and places a copy under a fresh ghost object at that
 * renderer's world position and rotation. All pieces share one material, and a
 * MaterialPropertyBlock carries this ghost's rim, fill and intensity. Update lowers the intensity
 * along (1 - t)^1.5 and destroys the ghost once age reaches lifetime; OnDestroy then frees the
 * baked meshes.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Components {
  /// <summary>Ghost left behind a dash: a frozen copy of the model built from baked skinned meshes,<br/>
  /// shaded by a rim-hologram material and fading over the lifetime. Visual only.</summary>
  public class Afterimage : MonoBehaviour {
    static readonly int intensityId = Shader.PropertyToID("_Intensity");
    static readonly int rimId = Shader.PropertyToID("_RimColor");
    static readonly int fillId = Shader.PropertyToID("_FillColor");
    readonly List<MeshRenderer> renderers = new List<MeshRenderer>();
    readonly List<Mesh> meshes = new List<Mesh>();
    MaterialPropertyBlock block;
    Color rim, fill;
    float lifetime, age;

    public static void Spawn(GameObject bodyObject, Color rim, Color fill, float lifetime) {
      var location = bodyObject ? bodyObject.GetComponent<RoR2.ModelLocator>() : null;
      var source = location ? location.modelTransform : null;
      if (!source || !SasukeAssets.ghostMaterial) return;
      var ghost = new GameObject("SasukeShippudenAfterimage").AddComponent<Afterimage>();
      ghost.rim = rim;
      ghost.fill = fill;
      ghost.lifetime = lifetime;
      ghost.block = new MaterialPropertyBlock();
      foreach (var renderer in source.GetComponentsInChildren<SkinnedMeshRenderer>()) {
        // Disabled or inactive renderers, and any whose name contains "Eyes", get no piece.
        if (!renderer.enabled || !renderer.gameObject.activeInHierarchy || renderer.name.Contains("Eyes")) continue;
        var mesh = new Mesh { name = "SasukeShippudenAfterimage" };
        renderer.BakeMesh(mesh);
        var piece = new GameObject(renderer.name);
        piece.transform.SetParent(ghost.transform, false);
        piece.transform.SetPositionAndRotation(renderer.transform.position, renderer.transform.rotation);
        piece.AddComponent<MeshFilter>().sharedMesh = mesh;
        var mr = piece.AddComponent<MeshRenderer>();
        mr.sharedMaterial = SasukeAssets.ghostMaterial;
        mr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        mr.receiveShadows = false;
        ghost.renderers.Add(mr);
        ghost.meshes.Add(mesh);
      }
      // Full intensity right away, so the ghost is visible before its first Update.
      ghost.Apply(1f);
    }

    void Apply(float intensity) {
      block.SetFloat(intensityId, intensity);
      block.SetColor(rimId, rim);
      block.SetColor(fillId, fill);
      foreach (var r in renderers) r.SetPropertyBlock(block);
    }

    void Update() {
      age += Time.deltaTime;
      float t = age / lifetime;
      if (t >= 1f) { Destroy(gameObject); return; }
      // Worked example: halfway through, t = 0.5 gives 0.5^1.5 ≈ 0.35 intensity, so the ghost
      // fades fastest at the start.
      Apply(Mathf.Pow(1f - t, 1.5f));
    }

    void OnDestroy() {
      // Meshes made at runtime are not freed with the GameObject, so each baked one is destroyed
      // here.
      foreach (var m in meshes) if (m) Destroy(m);
    }
  }
}
