// Stand-in for the game (RoR2)'s Run end-of-run event: the member the mastery achievement calls, not the real library.
using System;

namespace RoR2
{
    public partial class Run
    {
        public static event Action<Run, RunReport> onClientGameOverGlobal;
    }
}
