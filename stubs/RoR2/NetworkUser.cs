// Stand-in for the game (RoR2)'s RoR2.NetworkUser: the members the mod calls, not the real library.
using UnityEngine.Networking;

namespace RoR2
{
    // A connected player: the host's one local player here (isLocalPlayer), and the master it drives.
    public partial class NetworkUser : NetworkBehaviour
    {
        internal LocalUser localUser;
        public CharacterMaster master;

        public CharacterBody GetCurrentBody() => master ? master.GetBody() : null;
    }
}
