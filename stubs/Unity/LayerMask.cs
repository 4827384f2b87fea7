// Stand-in for Unity's UnityEngine.LayerMask: the members the mod calls, not the real library.

namespace UnityEngine
{
    // A bit per layer.
    public partial struct LayerMask
    {
        private int value;

        public static implicit operator LayerMask(int intVal) => new LayerMask { value = intVal };

        public static implicit operator int(LayerMask mask) => mask.value;
    }
}
