// Stand-in for the game (RoR2)'s RoR2.GameEndingDef: a run's ending, not the real library.
using UnityEngine;

namespace RoR2
{
    public partial class GameEndingDef : ScriptableObject
    {
        public bool isWin;
    }
}
