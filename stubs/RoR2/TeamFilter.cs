// Stand-in for the game (RoR2)'s RoR2.TeamFilter: the members the mod calls, not the real library.
using UnityEngine;
using RoR2;

namespace RoR2
{
    // The team of a projectile or other non-body object.
    public partial class TeamFilter : global::UnityEngine.MonoBehaviour
    {
        public TeamIndex teamIndex { get; set; }
    }
}
