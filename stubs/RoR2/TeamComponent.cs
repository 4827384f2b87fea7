// Stand-in for the game (RoR2)'s RoR2.TeamComponent: the members the mod calls, not the real library.
using UnityEngine;
using RoR2;

namespace RoR2
{
    // The team of a body; None until set.
    public partial class TeamComponent : global::UnityEngine.MonoBehaviour
    {
        public TeamIndex teamIndex { get; set; } = TeamIndex.None;

        public static TeamIndex GetObjectTeam(GameObject gameObject)
        {
            TeamComponent team = gameObject ? gameObject.GetComponent<TeamComponent>() : null;
            return team ? team.teamIndex : TeamIndex.None;
        }
    }
}
