// Stand-in for the game (RoR2)'s RoR2.GlobalEventManager: the members the mod calls, not the real library.
using System;
using UnityEngine;
using RoR2;
using DotIndex = RoR2.DotController.DotIndex;

namespace RoR2
{
    /// <summary>
    /// The game's damage events. Attacks call OnHitEnemy after each hit: a hit with IgniteOnHit and
    /// a proc coefficient sets its victim burning for 4 s × the coefficient.
    /// </summary>
    public partial class GlobalEventManager
    {
        public static GlobalEventManager instance = new GlobalEventManager();

        public static event Action<DamageReport> onCharacterDeathGlobal;
        public static event Action<DamageReport> onServerDamageDealt;

        internal static void ServerDamageDealt(DamageReport damageReport)
        {
            onServerDamageDealt?.Invoke(damageReport);
        }

        internal void OnCharacterDeath(DamageReport damageReport)
        {
            onCharacterDeathGlobal?.Invoke(damageReport);
        }

        public void OnHitEnemy(DamageInfo damageInfo, GameObject victim)
        {
            if (damageInfo == null || damageInfo.rejected || damageInfo.procCoefficient <= 0f || !damageInfo.attacker || !victim) return;
            if ((damageInfo.damageType.damageType & DamageType.IgniteOnHit) == 0) return;
            var dot = new InflictDotInfo
            {
                attackerObject = damageInfo.attacker,
                victimObject = victim,
                dotIndex = DotController.DotIndex.Burn,
                duration = 4f * damageInfo.procCoefficient,
                damageMultiplier = 1f
            };
            DotController.InflictDot(ref dot);
        }

        // Items that proc on any hit are not modelled, so nothing happens here.
        public void OnHitAll(DamageInfo damageInfo, GameObject hitObject)
        {
        }
    }
}
