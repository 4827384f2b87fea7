// Stand-in for the game (RoR2)'s RoR2.SphereSearch: the members the mod calls, not the real library.
using System.Collections.Generic;
using UnityEngine;
using RoR2;

namespace RoR2
{
    // Finds the hurtboxes of living bodies that reach within radius of origin (all are on the entity layer, so mask is not read).
    public partial class SphereSearch
    {
        public SphereSearch() { }
        public LayerMask mask;
        public Vector3 origin;
        public QueryTriggerInteraction queryTriggerInteraction;
        public float radius;

        private List<HurtBox> candidates = new List<HurtBox>();

        public SphereSearch RefreshCandidates()
        {
            candidates = HurtBox.Live().FindAll(box => (box.ClosestPoint(origin) - origin).sqrMagnitude <= radius * radius);
            return this;
        }

        public SphereSearch FilterCandidatesByHurtBoxTeam(TeamMask mask)
        {
            candidates.RemoveAll(box => !mask.HasTeam(box.teamIndex));
            return this;
        }

        // One hurtbox per body.
        public SphereSearch FilterCandidatesByDistinctHurtBoxEntities()
        {
            var seen = new List<HealthComponent>();
            candidates.RemoveAll(box =>
            {
                if (seen.Contains(box.healthComponent)) return true;
                seen.Add(box.healthComponent);
                return false;
            });
            return this;
        }

        public void GetHurtBoxes(List<HurtBox> dest)
        {
            dest.AddRange(candidates);
        }
    }
}
