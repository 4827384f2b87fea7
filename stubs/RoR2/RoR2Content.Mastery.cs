// Stand-in for the game (RoR2)'s RoR2.RoR2Content.GameEndings: the ending the mastery achievement compares, and a won and a lost run's, not the real library.
using UnityEngine;

namespace RoR2
{
    public partial class RoR2Content
    {
        public static partial class GameEndings
        {
            public static GameEndingDef ObliterationEnding = ScriptableObject.CreateInstance<GameEndingDef>();
            public static GameEndingDef MainEnding = Ending(true);
            public static GameEndingDef StandardLoss = Ending(false);

            private static GameEndingDef Ending(bool isWin)
            {
                GameEndingDef ending = ScriptableObject.CreateInstance<GameEndingDef>();
                ending.isWin = isWin;
                return ending;
            }
        }
    }
}
