// Stand-in for the game (RoR2)'s RoR2.ModelLocator: the members the mod calls, not the real library.
using UnityEngine;

namespace RoR2
{
    // Where a body's model is: the model itself and the base it sits on, which turns with the body.
    public partial class ModelLocator : MonoBehaviour
    {
        public Transform modelTransform;
        public Transform modelBaseTransform;
    }
}
