// Stand-in for Unity's UnityEngine.Networking.NetworkBehaviour: the members the mod calls, not the real library.

namespace UnityEngine.Networking
{
    // One machine: the local player's objects say so.
    public partial class NetworkBehaviour : MonoBehaviour
    {
        public bool isLocalPlayer { get; set; }
    }
}
