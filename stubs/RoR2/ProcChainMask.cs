// Stand-in for the game (RoR2)'s RoR2.ProcChainMask: the argument HealthComponent.Heal takes, not the real library.
using RoR2;

namespace RoR2
{
    // Which procs a hit came through; nothing here reads it.
    public partial struct ProcChainMask
    {
    }
}
