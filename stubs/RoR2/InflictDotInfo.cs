// Stand-in for the game (RoR2)'s RoR2.InflictDotInfo: the members the mod calls, not the real library.
using UnityEngine;
using RoR2;
using DotIndex = RoR2.DotController.DotIndex;

namespace RoR2
{
    public partial struct InflictDotInfo
    {
        public InflictDotInfo() { }
        public GameObject attackerObject;
        public float damageMultiplier = 1f;
        public DotIndex dotIndex;
        public float duration;
        public GameObject victimObject;
    }
}
