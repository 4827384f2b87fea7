// Stand-in for the game (RoR2)'s RoR2.CharacterAI.BaseAI: the members the mod calls, not the real library.
using UnityEngine;

namespace RoR2.CharacterAI
{
    // A monster's AI. Inert data: no AI runs here.
    public partial class BaseAI : MonoBehaviour
    {
        public float aimVectorDampTime;
        public float aimVectorMaxSpeed;
        public Target currentEnemy;
        public float enemyAttention;
        public float enemyAttentionDuration;
        public bool fullVision;
        public bool neverRetaliateFriendlies;

        // As in the game, each AI gets its own target holder when it wakes.
        private void Awake()
        {
            currentEnemy = new Target();
        }

        public partial class Target
        {
            public HurtBox bestHurtBox { get; set; }
            public GameObject gameObject { get; set; }
        }
    }
}
