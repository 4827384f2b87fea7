// Stand-in for the game (RoR2)'s RoR2.DamageReport: the members the mod calls, not the real library.
using UnityEngine;
using RoR2;
using DotIndex = RoR2.DotController.DotIndex;

namespace RoR2
{
    // What a hit did: the bodies, masters and teams on both sides are read off the DamageInfo and the victim.
    public partial class DamageReport
    {
        public CharacterBody attackerBody;
        public CharacterMaster attackerMaster;
        public TeamIndex attackerTeamIndex;
        public float damageDealt;
        public DamageInfo damageInfo;
        public DotIndex dotType;
        public HealthComponent victim;
        public CharacterBody victimBody;
        public TeamIndex victimTeamIndex;

        internal DamageReport(DamageInfo damageInfo, HealthComponent victim, float damageDealt, float combinedHealthBeforeDamage)
        {
            this.damageInfo = damageInfo;
            this.victim = victim;
            this.damageDealt = damageDealt;
            victimBody = victim ? victim.body : null;
            victimTeamIndex = victim ? TeamComponent.GetObjectTeam(victim.gameObject) : TeamIndex.None;
            GameObject attacker = damageInfo.attacker;
            attackerBody = attacker ? attacker.GetComponent<CharacterBody>() : null;
            if (!attackerBody) attackerBody = null;
            attackerMaster = attackerBody ? attackerBody.master : null;
            attackerTeamIndex = TeamComponent.GetObjectTeam(attacker);
            dotType = damageInfo.dotIndex;
        }
    }
}
