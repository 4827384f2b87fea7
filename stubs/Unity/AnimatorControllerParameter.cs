// Stand-in for Unity's UnityEngine.AnimatorControllerParameter: the members the mod calls, not the real library.

namespace UnityEngine
{
    public partial class AnimatorControllerParameter
    {
        public string name;
    }
}
