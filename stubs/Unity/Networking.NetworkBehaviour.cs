// Stand-in for Unity's UnityEngine.Networking.NetworkBehaviour: the members the mod calls, not the real library.

namespace UnityEngine.Networking
{
    // One machine that is both server and client, with authority over everything.
    public partial class NetworkBehaviour : MonoBehaviour
    {
        public bool isLocalPlayer { get; set; }

        public bool isServer => NetworkServer.active;

        public bool isClient => true;

        public bool hasAuthority => true;
    }
}
