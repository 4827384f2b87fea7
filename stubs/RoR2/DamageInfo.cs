// Stand-in for the game (RoR2)'s RoR2.DamageInfo: the members the mod calls, not the real library.
using UnityEngine;
using RoR2;
using DotIndex = RoR2.DotController.DotIndex;

namespace RoR2
{
    // One hit on one body. dotIndex is None except on damage-over-time ticks.
    public partial class DamageInfo
    {
        public DamageInfo() { }
        public GameObject attacker;
        public bool crit;
        public float damage;
        public DamageColorIndex damageColorIndex;
        public DamageTypeCombo damageType;
        internal DotIndex dotIndex = DotIndex.None;
        public Vector3 force;
        public HurtBox inflictedHurtbox;
        public GameObject inflictor;
        public Vector3 position;
        public float procCoefficient = 1f;
        public bool rejected;
    }
}
