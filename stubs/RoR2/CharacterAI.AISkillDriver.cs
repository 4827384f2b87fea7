// Stand-in for the game (RoR2)'s RoR2.CharacterAI.AISkillDriver: the members the mod calls, not the real library.
using UnityEngine;

namespace RoR2.CharacterAI
{
    // One rule of a monster's AI. Inert data: no AI runs here.
    public partial class AISkillDriver : MonoBehaviour
    {
        public bool activationRequiresAimConfirmation;
        public bool activationRequiresAimTargetLoS;
        public bool activationRequiresTargetLoS;
        public AimType aimType;
        public ButtonPressType buttonPressType;
        public string customName;
        public float driverUpdateTimerOverride;
        public float maxDistance;
        public int maxTimesSelected;
        public float minDistance;
        public float moveInputScale;
        public MovementType movementType;
        public TargetType moveTargetType;
        public bool requireSkillReady;
        public bool selectionRequiresAimTarget;
        public bool selectionRequiresOnGround;
        public bool selectionRequiresTargetLoS;
        public SkillSlot skillSlot;
        public enum AimType
        {
            AtMoveTarget,
        }
        public enum ButtonPressType
        {
            Hold,
            TapContinuous,
        }
        public enum MovementType
        {
            ChaseMoveTarget,
            Stop,
        }
        public enum TargetType
        {
            CurrentEnemy,
        }
    }
}
