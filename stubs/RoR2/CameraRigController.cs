// Stand-in for the game (RoR2)'s RoR2.CameraRigController: the members the mod calls, not the real library.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace RoR2
{
    // A player's camera. Inert: nothing is rendered; the fields and the override are stored only.
    public partial class CameraRigController : MonoBehaviour
    {
        private static readonly List<CameraRigController> instancesList = new List<CameraRigController>();

        public static ReadOnlyCollection<CameraRigController> readOnlyInstancesList { get; } = new ReadOnlyCollection<CameraRigController>(instancesList);

        public bool enableFading = true;
        public Camera sceneCam;
        public GameObject target { get; set; }
        public NetworkUser viewer { get; set; }
        public CameraState currentCameraState { get; set; }
        public bool isCutscene { get; set; }

        private ICameraStateProvider overrideCam;

        public bool hasOverride => overrideCam != null;

        public void SetOverrideCam(ICameraStateProvider newOverrideCam, float lerpDuration = 1f)
        {
            overrideCam = newOverrideCam;
        }

        public bool IsOverrideCam(ICameraStateProvider cameraStateProvider) => overrideCam == cameraStateProvider;

        private void OnEnable()
        {
            if (!instancesList.Contains(this)) instancesList.Add(this);
        }

        private void OnDisable()
        {
            instancesList.Remove(this);
        }
    }
}
