// Stand-in for the game (RoR2)'s RoR2.RoR2Content.GameEndings: the ending the mastery achievement compares, not the real library.
using UnityEngine;

namespace RoR2
{
    public partial class RoR2Content
    {
        public static partial class GameEndings
        {
            public static GameEndingDef ObliterationEnding = ScriptableObject.CreateInstance<GameEndingDef>();
        }
    }
}
