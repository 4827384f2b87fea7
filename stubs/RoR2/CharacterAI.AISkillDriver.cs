// Stand-in for the game (RoR2)'s RoR2.CharacterAI.AISkillDriver: the members the mod calls, not the real library.
using UnityEngine;

namespace RoR2.CharacterAI
{
    // One rule of a monster's AI: when BaseAI may choose it, and what it then does. The defaults
    // are the game's: no range limit, no override of the choice interval, no cap on choices.
    public partial class AISkillDriver : MonoBehaviour
    {
        public bool activationRequiresAimConfirmation;
        public bool activationRequiresAimTargetLoS;
        public bool activationRequiresTargetLoS;
        public AimType aimType;
        public ButtonPressType buttonPressType;
        public string customName;
        public float driverUpdateTimerOverride = -1f;
        public float maxDistance = float.PositiveInfinity;
        public int maxTimesSelected = -1;
        public float minDistance;
        public float moveInputScale = 1f;
        public MovementType movementType;
        public TargetType moveTargetType;
        public bool requireSkillReady;
        public bool selectionRequiresAimTarget;
        public bool selectionRequiresOnGround;
        public bool selectionRequiresTargetLoS;
        public SkillSlot skillSlot = SkillSlot.None;

        // How often BaseAI has chosen this driver afresh.
        internal int timesSelected;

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
