// Stand-in for Unity's UnityEngine.MonoBehaviour: the members the mod calls, not the real library.

namespace UnityEngine
{
    // Receives Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable and OnDestroy
    // from the world (World), found by name on its class, public or private.
    public partial class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool enableSent;
        internal bool started;
    }
}
