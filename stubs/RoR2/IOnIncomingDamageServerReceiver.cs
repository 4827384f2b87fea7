// Stand-in for the game (RoR2)'s RoR2.IOnIncomingDamageServerReceiver: the members the mod calls, not the real library.
using RoR2;

namespace RoR2
{
    // A component on a body that sees each hit before the body's health does and may change or reject it.
    public partial interface IOnIncomingDamageServerReceiver
    {
        void OnIncomingDamageServer(DamageInfo damageInfo);
    }
}
