// Stand-in for the game (RoR2)'s RoR2.VFXAttributes: the members the mod calls, not the real library.
using UnityEngine;
using RoR2;

namespace RoR2
{
    public partial class VFXAttributes : global::UnityEngine.MonoBehaviour
    {
        public bool DoNotPool;
        public VFXPriority vfxPriority;
        public enum VFXPriority
        {
            Always,
        }
    }
}
