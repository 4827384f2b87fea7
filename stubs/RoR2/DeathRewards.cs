// Stand-in for the game (RoR2)'s RoR2.DeathRewards: the members the mod calls, not the real library.
using UnityEngine;
using RoR2;

namespace RoR2
{
    public partial class DeathRewards : global::UnityEngine.MonoBehaviour
    {
        public PickupDropTable bossDropTable;
        public uint expReward;
        public uint goldReward;
    }
}
