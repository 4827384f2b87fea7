/*
 * Drives a scripted intro camera around a body. Each Update call takes the elapsed time and, until
 * a rig is claimed or Release is called, looks for the camera rig that both targets the body and
 * is viewed by it. It turns off that rig's fading and installs a Stand as its override camera. The
 * Stand then asks its owner for a camera state each frame, and the owner samples the shot list at
 * the stored time and places the eye around the body's feet. Release hands the view back with a
 * blend and destroys the Stand; after that, Update never claims a rig again.
 */
using RoR2;
using System.Reflection;
using UnityEngine;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Components
{
    // Takes over the camera rig viewing the body and plays a sequence of shots around it.
    public class IntroCamera
    {
        /// <summary>
        /// One keyframe, with time in the units passed to Update. Yaw is in degrees around the
        /// flattened forward, distance and height place the eye, look is the aim height above the
        /// feet, and fov defaults to 60.
        /// </summary>
        public struct Shot
        {
            public float time, yaw, distance, height, look, fov;
            public Shot(float time, float yaw, float distance, float height, float look, float fov = 60f)
            {
                this.time = time; this.yaw = yaw; this.distance = distance; this.height = height; this.look = look; this.fov = fov;
            }
        }

        // How far the fade's alpha must have come down before the screen counts as clear.
        private const float clearEnough = 0.6f;
        /// <summary>
        /// Read by reflection; when the field is not found, ScreenClear relies on fadeCount alone.
        /// </summary>
        private static readonly FieldInfo fadeAlpha = typeof(FadeToBlackManager).GetField("alpha", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
        /// <summary>
        /// Written in Release to set the state the rig blends from, when the field can be found.
        /// </summary>
        private static readonly FieldInfo lerpCameraState = typeof(CameraRigController).GetField("lerpCameraState", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

        // No open fade, and the fade's alpha (when it can be read) low enough.
        public static bool ScreenClear()
        {
            if (FadeToBlackManager.fadeCount > 0) return false;
            // Alpha at or below 0.6 counts as clear.
            return fadeAlpha == null || (float)fadeAlpha.GetValue(null) <= clearEnough;
        }

        private readonly GameObject body;
        private readonly Vector3 feet;
        private readonly Vector3 forward;
        private readonly Shot[] shots;
        // The model's live y-scale, so close shots frame a scaled body.
        private readonly float scale;
        /// <summary>
        /// Between these shot distances, framing shifts from the model's scale to 1. At distance 4
        /// or less the shot is fully scaled, and at 10 or more it is unscaled.
        /// </summary>
        private const float scaledUpTo = 4f;
        private const float framedScale = 10f;
        private CameraRigController rig;
        private Stand stand;
        private bool released;
        private float time;

        public IntroCamera(GameObject body, Vector3 feet, Vector3 forward, params Shot[] shots)
        {
            this.body = body;
            this.feet = feet;
            forward.y = 0f;
            // Forward is flattened to the ground plane; a vertical or zero vector falls back to
            // world forward.
            this.forward = forward.sqrMagnitude > 0.001f ? forward.normalized : Vector3.forward;
            this.shots = shots;
            ModelLocator locator = body ? body.GetComponent<ModelLocator>() : null;
            // A body without a model keeps a scale of 1.
            scale = locator && locator.modelTransform ? locator.modelTransform.lossyScale.y : 1f;
        }

        public void Update(float time)
        {
            this.time = time;
            // Once a rig is held or released, only the time is updated.
            if (rig || released) return;

            foreach (CameraRigController candidate in CameraRigController.readOnlyInstancesList)
            {
                // Rigs already under some other override are left alone.
                if (!candidate || candidate.target != body || candidate.hasOverride) continue;
                // Only the rig whose own viewer plays this body.
                if (!Own(candidate)) continue;

                rig = candidate;
                // Fading stays off while the intro holds the rig, and Release turns it back on.
                rig.enableFading = false;

                stand = Stand.Create(this, body);
                // A blend of 0 cuts straight to the first shot.
                rig.SetOverrideCam(stand, 0f);
                return;
            }
        }

        private bool Own(CameraRigController candidate)
        {
            CharacterBody viewed = candidate.viewer ? candidate.viewer.GetCurrentBody() : null;
            return viewed && viewed.gameObject == body;
        }

        public void Release(float blend)
        {
            // Set first so a later Update cannot claim the rig again.
            released = true;
            if (rig)
            {
                rig.enableFading = true;
                if (stand && rig.IsOverrideCam(stand))
                {
                    // The rig's state is swapped to a view looking down forward only while the
                    // override is cleared and the lerp state is written. The real current state is
                    // then put back, so the blend back starts from that facing.
                    CameraState settling = rig.currentCameraState;
                    // The handoff starts looking down the act's facing.
                    CameraState facing = settling;
                    facing.rotation = Quaternion.LookRotation(forward);
                    rig.currentCameraState = facing;
                    rig.SetOverrideCam(null, blend);
                    if (lerpCameraState != null) lerpCameraState.SetValue(rig, facing);
                    rig.currentCameraState = settling;
                }
                rig = null;
            }

            if (stand) Object.Destroy(stand.gameObject);
            stand = null;
        }

        // Interpolates between the shots around time t, eased.
        private Shot Sample(float t)
        {
            // With no shots, a fixed fallback shot is used.
            if (shots.Length == 0) return new Shot(0f, 0f, 6f, 1.2f, 1f);
            // Times before the first shot hold the first shot, and times after the last hold the
            // last.
            if (t <= shots[0].time) return shots[0];

            for (int i = 1; i < shots.Length; i++)
            {
                if (t < shots[i].time)
                {
                    Shot a = shots[i - 1];
                    Shot b = shots[i];
                    // SmoothStep eases the progress, and Max guards shots that share a time. For
                    // example, with keys at 0 and 2, t = 0.5 gives 0.25, which eases to about
                    // 0.156.
                    float s = Mathf.SmoothStep(0f, 1f, (t - a.time) / Mathf.Max(0.001f, b.time - a.time));
                    return new Shot(t,
                        Mathf.Lerp(a.yaw, b.yaw, s), Mathf.Lerp(a.distance, b.distance, s),
                        Mathf.Lerp(a.height, b.height, s), Mathf.Lerp(a.look, b.look, s),
                        Mathf.Lerp(a.fov, b.fov, s));
                }
            }
            return shots[shots.Length - 1];
        }

        private void GetCameraState(ref CameraState cameraState)
        {
            Shot shot = Sample(time);

            // For example, scale 2 at distance 7 gives (7 − 4) / 6 = 0.5, which eases to 0.5, so
            // fit = 1.5.
            float fit = Mathf.Lerp(scale, 1f, Mathf.SmoothStep(0f, 1f, (shot.distance - scaledUpTo) / (framedScale - scaledUpTo)));
            Vector3 at = feet + Vector3.up * shot.look * fit;
            // The eye is forward turned by yaw, pushed out by distance and up by height, then
            // scaled by fit from the feet.
            Vector3 eye = feet + (Quaternion.AngleAxis(shot.yaw, Vector3.up) * forward * shot.distance + Vector3.up * shot.height) * fit;

            // Keep the eye in front of any wall between it and the target.
            Vector3 to = eye - at;
            float reach = to.magnitude;
            // A 0.3 sphere is cast from the target toward the eye. On a hit the eye is pulled in
            // to the wall, but never closer than 0.8.
            if (reach > 0.01f && Physics.SphereCast(at, 0.3f, to / reach, out RaycastHit wall, reach, LayerIndex.world.mask, QueryTriggerInteraction.Ignore))
            {
                eye = at + (to / reach) * Mathf.Max(0.8f, wall.distance);
            }

            cameraState.position = eye;
            cameraState.rotation = Quaternion.LookRotation(at - eye);
            cameraState.fov = shot.fov;
        }


        /// <summary>
        /// Component the rig queries for its state; it holds no logic of its own and defers to its
        /// owner.
        /// </summary>
        private class Stand : MonoBehaviour, ICameraStateProvider
        {
            private IntroCamera owner;
            private GameObject body;

            public static Stand Create(IntroCamera owner, GameObject body)
            {
                Stand stand = new GameObject("IntroCamera").AddComponent<Stand>();
                stand.owner = owner;
                stand.body = body;
                return stand;
            }

            private void Update()
            {
                // The stand removes itself once the body is gone.
                if (!body)
                {
                    Destroy(gameObject);
                }
            }

            public void GetCameraState(CameraRigController cameraRigController, ref CameraState cameraState)
            {
                owner.GetCameraState(ref cameraState);
            }

            /// <summary>
            /// Looking is off, movement input stays on, and the HUD is hidden while the intro runs.
            /// </summary>
            public bool IsUserLookAllowed(CameraRigController cameraRigController) => false;
            public bool IsUserControlAllowed(CameraRigController cameraRigController) => true;
            public bool IsHudAllowed(CameraRigController cameraRigController) => false;
        }
    }
}
