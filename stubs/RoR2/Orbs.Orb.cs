// Stand-in for the game (RoR2)'s RoR2.Orbs.Orb: the members the mod calls, not the real library.
using UnityEngine;
using RoR2;
using RoR2.Orbs;

namespace RoR2.Orbs
{
    // Something travelling to a target: OrbManager calls Begin when it is added and OnArrival once duration has passed.
    public partial class Orb
    {
        public Vector3 origin;
        public HurtBox target;
        internal float duration;
        internal float age;

        internal virtual void Begin()
        {
        }

        internal virtual void OnArrival()
        {
        }
    }
}
