// Stand-in for the game (RoR2)'s RoR2.DeathRewards: the members the mod calls, not the real library.
using UnityEngine;
using RoR2;

namespace RoR2
{
    /// <summary>
    /// What a body pays when it dies (GlobalEventManager.onCharacterDeathGlobal names it the
    /// victim): goldReward and expReward go to the killer's team (TeamManager), and a boss's drop
    /// table is rolled once; the item it drops is picked up by the killer's master, as the player
    /// walking over the pickup would.
    /// </summary>
    public partial class DeathRewards : global::UnityEngine.MonoBehaviour
    {
        public PickupDropTable bossDropTable;
        public uint expReward;
        public uint goldReward;

        private static bool listening;

        private void Awake()
        {
            if (listening) return;
            listening = true;
            GlobalEventManager.onCharacterDeathGlobal += report =>
            {
                DeathRewards rewards = report != null && report.victim ? report.victim.GetComponent<DeathRewards>() : null;
                if (rewards) rewards.Pay(report);
            };
        }

        private void Pay(DamageReport report)
        {
            TeamManager.instance.GiveTeamMoney(report.attackerTeamIndex, goldReward);
            TeamManager.instance.GiveTeamExperience(report.attackerTeamIndex, expReward);
            ItemDef item = bossDropTable ? bossDropTable.GenerateDrop() as ItemDef : null;
            Inventory inventory = report.attackerMaster ? report.attackerMaster.inventory : null;
            if (item && inventory) inventory.GiveItem(item);
        }
    }
}
