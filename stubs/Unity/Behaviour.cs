// Stand-in for Unity's UnityEngine.Behaviour: the members the mod calls, not the real library.

namespace UnityEngine
{
    // Turning a MonoBehaviour off or on sends OnDisable or OnEnable (World).
    public partial class Behaviour : Component
    {
        internal bool enabledValue = true;

        public bool enabled
        {
            get => enabledValue;
            set
            {
                if (enabledValue == value) return;
                enabledValue = value;
                World.Refresh(this);
            }
        }
    }
}
