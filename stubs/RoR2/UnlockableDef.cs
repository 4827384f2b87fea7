// Stand-in for the game (RoR2)'s RoR2.UnlockableDef: the members the mod calls, not the real library.
using UnityEngine;

namespace RoR2
{
    // Something a player unlocks (a skill variant, a skin), named by cachedName.
    public partial class UnlockableDef : ScriptableObject
    {
        public string cachedName;
        public string nameToken;
        public Sprite achievementIcon;
    }
}
