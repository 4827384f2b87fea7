// Stand-in for the game (RoR2)'s RoR2.ModelPanelParameters: the members the mod calls, not the real library.
using UnityEngine;
using RoR2;

namespace RoR2
{
    public partial class ModelPanelParameters : global::UnityEngine.MonoBehaviour
    {
        public Transform cameraPositionTransform;
        public Transform focusPointTransform;
        public float maxDistance;
        public float minDistance;
        public Quaternion modelRotation;
    }
}
