// Stand-in for Unity's UnityEngine.AnimatorStateInfo: the members the mod calls, not the real library.

namespace UnityEngine
{
    // The state a layer is in, by name (Animator).
    public partial struct AnimatorStateInfo
    {
        readonly string stateName;

        internal AnimatorStateInfo(string stateName)
        {
            this.stateName = stateName;
        }

        public bool IsName(string name) => stateName != null && stateName == name;
    }
}
