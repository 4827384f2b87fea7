// Stand-in for the game (RoR2)'s RoR2.BullseyeSearch: the members the mod calls, not the real library.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RoR2;

namespace RoR2
{
    /// <summary>
    /// Finds bullseye hurtboxes (HurtBox.isBullseye) of living bodies whose team is in
    /// teamMaskFilter, within maxDistanceFilter of searchOrigin and maxAngleFilter degrees of
    /// searchDirection, sorted by distance (default) or angle. Nothing blocks line of sight here.
    /// </summary>
    public partial class BullseyeSearch
    {
        public BullseyeSearch() { }
        public bool filterByLoS = true;
        public float maxAngleFilter = 180f;
        public float maxDistanceFilter = float.PositiveInfinity;
        public Vector3 searchDirection;
        public Vector3 searchOrigin;
        public SortMode sortMode = SortMode.Distance;
        public TeamMask teamMaskFilter = TeamMask.all;

        private List<HurtBox> candidates = new List<HurtBox>();

        public void RefreshCandidates()
        {
            candidates = new List<HurtBox>();
            float cos = Mathf.Cos(maxAngleFilter * Mathf.Deg2Rad);
            bool angled = maxAngleFilter < 180f && searchDirection != Vector3.zero;
            foreach (HurtBox box in HurtBox.Live())
            {
                if (!box.isBullseye || !teamMaskFilter.HasTeam(box.teamIndex)) continue;
                Vector3 to = box.transform.position - searchOrigin;
                if (to.magnitude > maxDistanceFilter) continue;
                if (angled && Vector3.Dot(to.normalized, searchDirection.normalized) < cos) continue;
                candidates.Add(box);
            }
            Vector3 forward = searchDirection.normalized;
            if (sortMode == SortMode.Distance) candidates.Sort((a, b) => Distance(a).CompareTo(Distance(b)));
            else if (sortMode == SortMode.Angle) candidates.Sort((a, b) => Facing(b, forward).CompareTo(Facing(a, forward)));
        }

        private float Distance(HurtBox box) => (box.transform.position - searchOrigin).sqrMagnitude;

        // Larger when the hurtbox lies nearer the direction.
        private float Facing(HurtBox box, Vector3 forward)
        {
            return Vector3.Dot((box.transform.position - searchOrigin).normalized, forward);
        }

        // Drops the candidates belonging to gameObject's body.
        public void FilterOutGameObject(GameObject gameObject)
        {
            candidates.RemoveAll(box => box.healthComponent.gameObject == gameObject);
        }

        public IEnumerable<HurtBox> GetResults() => candidates;

        public enum SortMode
        {
            Distance,
            Angle,
        }
    }
}
