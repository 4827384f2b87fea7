// Stand-in for the game (RoR2)'s RoR2.InputBankTest: the members the mod calls, not the real library.
// aimOrigin only the tests read, to aim the player at an enemy.
using UnityEngine;

namespace RoR2
{
    /// <summary>
    /// A body's inputs: the buttons, the move vector and the aim. Each fixed step the buttons
    /// take their new state (down while the host holds them, see <see cref="Hold"/>), so
    /// justPressed is true on the first step a button is down.
    /// </summary>
    public partial class InputBankTest : MonoBehaviour
    {
        public ButtonState skill1;
        public ButtonState skill2;
        public ButtonState skill3;
        public ButtonState skill4;
        public ButtonState jump;
        public ButtonState sprint;
        public Vector3 moveVector;

        private Vector3 _aimDirection = Vector3.forward;
        public Vector3 aimDirection
        {
            get => _aimDirection;
            set => _aimDirection = value.normalized;
        }

        // Where aiming starts: the body's aim origin, else the object itself.
        public Vector3 aimOrigin
        {
            get
            {
                CharacterBody body = GetComponent<CharacterBody>();
                return body ? body.aimOrigin : transform.position;
            }
        }

        // Host input: fixed steps left that each button is held, in the order skill1..4, jump, sprint.
        private int[] held;

        /// <summary>
        /// Host input (stands for the player's controller): holds a button down for the given
        /// seconds, at least one fixed step. Buttons: "skill1".."skill4" or "primary",
        /// "secondary", "utility", "special", and "jump", "sprint".
        /// </summary>
        public void Hold(string button, float seconds)
        {
            int index = ButtonIndex(button);
            if (index < 0) throw new System.ArgumentException("no button " + button);
            if (held == null) held = new int[6];
            held[index] = Time.fixedDeltaTime > 0f ? Mathf.Max(1, Mathf.RoundToInt(seconds / Time.fixedDeltaTime)) : 1;
        }

        private static int ButtonIndex(string button)
        {
            switch (button)
            {
                case "skill1": case "primary": return 0;
                case "skill2": case "secondary": return 1;
                case "skill3": case "utility": return 2;
                case "skill4": case "special": return 3;
                case "jump": return 4;
                case "sprint": return 5;
                default: return -1;
            }
        }

        private void Awake()
        {
            held = new int[6];
        }

        private void FixedUpdate()
        {
            if (held == null) held = new int[6];
            skill1.PushState(held[0] > 0);
            skill2.PushState(held[1] > 0);
            skill3.PushState(held[2] > 0);
            skill4.PushState(held[3] > 0);
            jump.PushState(held[4] > 0);
            sprint.PushState(held[5] > 0);
            for (int i = 0; i < held.Length; i++) held[i] = Mathf.Max(0, held[i] - 1);
        }

        public struct ButtonState
        {
            public bool down;
            private bool wasDown;
            public bool hasPressBeenClaimed;

            internal bool justPressed => down && !wasDown;

            // A claimed press stays claimed until the button is let go.
            internal void PushState(bool newState)
            {
                hasPressBeenClaimed &= newState;
                wasDown = down;
                down = newState;
            }
        }
    }
}
