// Stand-in for RoR2 and R2API namespaces the mod imports but takes nothing from: one empty type each, so the usings resolve.
namespace RoR2.Networking
{
    internal static class NetworkManagerSystem
    {
    }
}

namespace RoR2.HudOverlay
{
    internal static class HudOverlayManager
    {
    }
}

namespace R2API.Utils
{
    internal static class CommandHelper
    {
    }
}
