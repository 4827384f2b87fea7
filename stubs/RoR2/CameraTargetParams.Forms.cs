// Stand-in for the game (RoR2)'s RoR2.CameraTargetParams: the camera overrides asked of a body, stored only, not the real library.
using System.Collections.Generic;
using UnityEngine;

namespace RoR2
{
    public partial class CameraTargetParams : MonoBehaviour
    {
        public struct CameraParamsOverrideRequest
        {
            public CharacterCameraParamsData cameraParamsData;
            public float priority;
        }

        public struct CameraParamsOverrideHandle
        {
            internal object target;
        }

        // The overrides in force, oldest first (no camera here: they are only stored).
        private readonly List<CameraParamsOverrideRequest> overrides = new List<CameraParamsOverrideRequest>();
        private readonly List<object> handles = new List<object>();

        public CameraParamsOverrideHandle AddParamsOverride(CameraParamsOverrideRequest request, float transitionDuration = 0.2f)
        {
            object target = new object();
            overrides.Add(request);
            handles.Add(target);
            return new CameraParamsOverrideHandle { target = target };
        }

        // Returns an empty handle, for the caller to store over the old one.
        public CameraParamsOverrideHandle RemoveParamsOverride(CameraParamsOverrideHandle handle, float transitionDuration = 0.2f)
        {
            int index = handles.IndexOf(handle.target);
            if (index >= 0)
            {
                overrides.RemoveAt(index);
                handles.RemoveAt(index);
            }
            return default;
        }
    }
}
