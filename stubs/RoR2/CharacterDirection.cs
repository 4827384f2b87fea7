// Stand-in for the game (RoR2)'s RoR2.CharacterDirection: the members the mod calls, not the real library.
using UnityEngine;
using RoR2;
using RoR2.CharacterAI;

namespace RoR2
{
    /// <summary>
    /// The way a body faces, as a yaw turning the model base (else the model). forward sets it at once; each fixed step it turns toward moveVector at
    /// turnSpeed degrees a second.
    /// </summary>
    public partial class CharacterDirection : global::UnityEngine.MonoBehaviour
    {
        public Vector3 moveVector;
        public float turnSpeed = 720f;
        public Animator modelAnimator;

        private float yaw;
        private bool yawKnown;

        public Vector3 forward
        {
            get => Quaternion.Euler(0f, Yaw, 0f) * Vector3.forward;
            set
            {
                value.y = 0f;
                if (value == Vector3.zero) return;
                yaw = YawOf(value);
                yawKnown = true;
                Turn();
            }
        }

        private float Yaw
        {
            get
            {
                if (!yawKnown)
                {
                    Transform target = Target();
                    yaw = YawOf(target ? target.forward : transform.forward);
                    yawKnown = true;
                }
                return yaw;
            }
        }

        private static float YawOf(Vector3 direction) => Mathf.Atan2(direction.x, direction.z) * Mathf.Rad2Deg;

        private Transform Target()
        {
            ModelLocator locator = GetComponent<ModelLocator>();
            if (!locator) return null;
            return locator.modelBaseTransform ? locator.modelBaseTransform : (locator.modelTransform ? locator.modelTransform : null);
        }

        private void Turn()
        {
            Transform target = Target();
            if (target) target.rotation = Quaternion.Euler(0f, yaw, 0f);
        }

        private void FixedUpdate()
        {
            Vector3 wanted = new Vector3(moveVector.x, 0f, moveVector.z);
            if (wanted == Vector3.zero) return;
            yaw = Mathf.MoveTowardsAngle(Yaw, YawOf(wanted), turnSpeed * Time.fixedDeltaTime);
            Turn();
        }
    }
}
