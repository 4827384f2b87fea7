namespace SasukeShippudenMod.Survivors.SasukeShippuden.Components {
  /// <summary>Eased pitch of an entire body's model, e.g. while being launched. It settles back to rest once the<br/>
  /// target returns to identity. Pitches about a pivot part-way up the body and follows the model's rest parent.</summary>
  [UnityEngine.DefaultExecutionOrder(10000)] // after every other animation writer
  public class ModelTilt : UnityEngine.MonoBehaviour {
    const float pivotHeight = 0.9f;   // part-way up a ~1.8m body
    const float easeRate = 14f;
    const float maxPitch = 80f;       // clamp so the model never flips over
    UnityEngine.Quaternion target = UnityEngine.Quaternion.identity;
    UnityEngine.Quaternion current = UnityEngine.Quaternion.identity;
    UnityEngine.Transform restParent;
    bool tilted;

    /// <summary>Degrees about the model's x axis, clamped to ±80.</summary>
    public static void Set(UnityEngine.GameObject bodyObject, float pitch) {
      var location = bodyObject ? bodyObject.GetComponent<RoR2.ModelLocator>() : null;
      var tilt = location && location.modelTransform ? location.modelTransform.GetComponent<ModelTilt>() : null;
      // Only bodies whose model already carries a ModelTilt respond; others ignore the call.
      if (tilt) tilt.target = UnityEngine.Quaternion.Euler(UnityEngine.Mathf.Clamp(pitch, -maxPitch, maxPitch), 0f, 0f);
    }

    /// <summary>Pitch (degrees) for a world direction, from its vertical component.</summary>
    public static float PitchOf(UnityEngine.Vector3 direction) {
      if (direction.sqrMagnitude < 1e-4f) return 0f;
      // Down is positive pitch: a straight-down direction gives +90, which Set clamps to 80.
      return -UnityEngine.Mathf.Asin(UnityEngine.Mathf.Clamp(direction.normalized.y, -1f, 1f)) * UnityEngine.Mathf.Rad2Deg;
    }

    void Awake() { restParent = transform.parent; }

    void LateUpdate() {
      // Without a rest parent there is nothing to follow, so the component turns itself off.
      if (!restParent) { enabled = false; return; } // model detached by ragdoll/death
      bool settled = UnityEngine.Quaternion.Angle(target, UnityEngine.Quaternion.identity) < 0.1f;
      // Nothing is written while untilted at rest, leaving other writers' pose untouched.
      if (!tilted && settled) return;
      // Frame-rate independent easing: at 60 fps about 21% of the gap closes each frame.
      current = UnityEngine.Quaternion.Slerp(current, target, 1f - UnityEngine.Mathf.Exp(-easeRate * UnityEngine.Time.deltaTime));
      // Snap to identity only once the target is rest, so a small live target is still applied.
      if (settled && UnityEngine.Quaternion.Angle(current, UnityEngine.Quaternion.identity) < 0.5f) {
        current = UnityEngine.Quaternion.identity;
        tilted = false;
        return;
      }
      tilted = true;
      // Follow the rest parent and apply the tilt about the pivot as the pose each frame.
      UnityEngine.Vector3 pivot = UnityEngine.Vector3.up * pivotHeight;
      restParent.GetPositionAndRotation(out UnityEngine.Vector3 restPosition, out UnityEngine.Quaternion restRotation);
      // Rotating about the pivot offsets the position by pivot minus the rotated pivot, keeping
      // the pivot fixed in place.
      transform.SetPositionAndRotation(restPosition + restRotation * (pivot - current * pivot), restRotation * current);
    }
  }
}
