// Stand-in for Unity's UnityEngine.Networking.NetworkIdentity: the members the mod calls, not the real library.

namespace UnityEngine.Networking
{
    // Marks a networked object; nothing is networked here.
    public partial class NetworkIdentity : MonoBehaviour
    {
    }
}
