// Stand-in for KinematicCharacterController's KinematicCharacterController.BaseCharacterController: the members the mod calls, not the real library.
using UnityEngine.Networking;
using KinematicCharacterController;

namespace KinematicCharacterController
{
    /// <summary>
    /// The controller side of the character motor: Motor is the KinematicCharacterMotor on the same
    /// object, added when missing (the real motor requires one).
    /// </summary>
    public partial class BaseCharacterController : global::UnityEngine.Networking.NetworkBehaviour
    {
        private KinematicCharacterMotor motor;

        public KinematicCharacterMotor Motor
        {
            get
            {
                if (!motor) motor = GetComponent<KinematicCharacterMotor>();
                if (!motor) motor = gameObject.AddComponent<KinematicCharacterMotor>();
                return motor;
            }
            set => motor = value;
        }
    }
}
