// Stand-in for Unity's UnityEngine.Networking.NetworkServer: the members the mod calls, not the real library.

namespace UnityEngine.Networking
{
    // The player hosts: the server is active.
    public partial class NetworkServer
    {
        public static bool active { get; set; } = true;
    }
}
