// Stand-in for the game (RoR2)'s RoR2.HurtBoxGroup: the members the mod calls, not the real library.
using UnityEngine;
using RoR2;

namespace RoR2
{
    // The hurtboxes of a model; mainHurtBox is the one the body is aimed at.
    public partial class HurtBoxGroup : global::UnityEngine.MonoBehaviour
    {
        public HurtBox[] hurtBoxes;
        public HurtBox mainHurtBox;
        public int bullseyeCount;
    }
}
