// Stand-in for the game (RoR2)'s RoR2.RagdollController: the bones a model falls with (stored data), not the real library.
using UnityEngine;

namespace RoR2
{
    public partial class RagdollController : MonoBehaviour
    {
        public Transform[] bones;
    }
}
