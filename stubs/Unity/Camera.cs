// Stand-in for Unity's UnityEngine.Camera: the members the mod calls, not the real library.

namespace UnityEngine
{
    // No camera renders here: main is null unless a stand-in sets one.
    public partial class Camera : Behaviour
    {
        public static Camera main { get; set; }
    }
}
