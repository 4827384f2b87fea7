// Stand-in for the game (RoR2)'s RoR2.AimAnimator: the members the mod calls, not the real library.
using UnityEngine;

namespace RoR2
{
    // Turns a model's upper body toward the aim. Inert: there is no animation here.
    public partial class AimAnimator : MonoBehaviour
    {
    }
}
