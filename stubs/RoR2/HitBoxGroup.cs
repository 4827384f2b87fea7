// Stand-in for the game (RoR2)'s RoR2.HitBoxGroup: the members the mod calls, not the real library.
using UnityEngine;
using RoR2;

namespace RoR2
{
    public partial class HitBoxGroup : global::UnityEngine.MonoBehaviour
    {
        public string groupName;
        public HitBox[] hitBoxes;
    }
}
