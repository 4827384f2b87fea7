// Stand-in for the game (RoR2)'s RoR2.Projectile.ProjectileDirectionalTargetFinder: the members the mod calls, not the real library.
using UnityEngine;
using RoR2;
using RoR2.Projectile;

namespace RoR2.Projectile
{
    /// <summary>
    /// Every targetSearchInterval seconds looks for the enemy bullseye nearest its forward within
    /// lookRange and lookCone degrees, and gives it to the ProjectileTargetComponent (keeping a
    /// found target when onlySearchIfNoTarget; dropping it when none is found only if
    /// allowTargetLoss). The other fields are not read.
    /// </summary>
    public partial class ProjectileDirectionalTargetFinder : global::UnityEngine.MonoBehaviour
    {
        public bool allowTargetLoss = true;
        public float flierAltitudeTolerance = float.PositiveInfinity;
        public bool ignoreAir;
        public float lookCone;
        public float lookRange;
        public bool onlySearchIfNoTarget;
        public float targetSearchInterval = 0.5f;
        public bool testLoS;

        private float timer;

        private void FixedUpdate()
        {
            timer -= Time.fixedDeltaTime;
            if (timer > 0f) return;
            timer += targetSearchInterval;
            ProjectileTargetComponent targeting = GetComponent<ProjectileTargetComponent>();
            if (!targeting || (onlySearchIfNoTarget && targeting.target)) return;
            TeamFilter team = GetComponent<TeamFilter>();
            var search = new BullseyeSearch
            {
                searchOrigin = transform.position,
                searchDirection = transform.forward,
                maxDistanceFilter = lookRange,
                maxAngleFilter = lookCone,
                sortMode = BullseyeSearch.SortMode.Angle,
                teamMaskFilter = TeamMask.GetEnemyTeams(team ? team.teamIndex : TeamIndex.None),
                filterByLoS = testLoS
            };
            search.RefreshCandidates();
            HurtBox found = null;
            foreach (HurtBox box in search.GetResults())
            {
                found = box;
                break;
            }
            if (found) targeting.target = found.transform;
            else if (allowTargetLoss) targeting.target = null;
        }
    }
}
