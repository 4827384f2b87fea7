// Stand-in for the game (RoR2)'s RoR2.ConVarFlags: the members the mod calls, not the real library.
using System;

namespace RoR2
{
    // How a console command runs; the local player hosts, so ExecuteOnServer commands run here.
    [Flags]
    public enum ConVarFlags
    {
        ExecuteOnServer = 1,
    }
}
