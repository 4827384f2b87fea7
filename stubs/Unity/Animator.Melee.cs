// Stand-in for Unity's Animator.GetFloat: reading an animator parameter, not the engine.

namespace UnityEngine
{
    public partial class Animator
    {
        public float GetFloat(string name) => floats.TryGetValue(name, out float value) ? value : 0f;
    }
}
