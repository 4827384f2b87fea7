// Stand-in for KinematicCharacterController's KinematicCharacterController.KinematicCharacterMotor: the members the mod calls, not the real library.
using UnityEngine;
using KinematicCharacterController;

namespace KinematicCharacterController
{
    /// <summary>
    /// The capsule and position of a character. The position is the object's transform;
    /// SetCapsuleDimensions sizes the body's CapsuleCollider too. ForceUnground keeps the
    /// character off the ground for a while, which CharacterMotor reads.
    /// </summary>
    public partial class KinematicCharacterMotor : global::UnityEngine.MonoBehaviour
    {
        private CapsuleCollider capsule;
        private float ungroundUntil = float.NegativeInfinity;

        public float CurrentCapsuleRadius { get; set; } = 0.5f;
        public float CurrentCapsuleHeight { get; set; } = 1.82f;
        public float CurrentCapsuleYOffset { get; set; }

        public CapsuleCollider Capsule
        {
            get
            {
                if (!capsule) capsule = GetComponent<CapsuleCollider>();
                return capsule ? capsule : null;
            }
            set => capsule = value;
        }

        public Vector3 TransientPosition => transform.position;

        // True while a ForceUnground is in effect.
        internal bool MustUnground() => Time.fixedTime < ungroundUntil;

        public void ForceUnground(float time = 0.1f)
        {
            ungroundUntil = Time.fixedTime + time;
        }

        public void SetCapsuleDimensions(float radius, float height, float yOffset)
        {
            CurrentCapsuleRadius = radius;
            CurrentCapsuleHeight = height;
            CurrentCapsuleYOffset = yOffset;
            if (!Capsule) return;
            Capsule.radius = radius;
            Capsule.height = height;
            Capsule.center = new Vector3(0f, yOffset, 0f);
        }

        public void SetPosition(Vector3 position, bool bypassInterpolation = true)
        {
            transform.position = position;
        }
    }
}
