// Stand-in for Unity's UnityEngine.Light: the members the mod calls, not the real library.

namespace UnityEngine
{
    // Stored values; nothing is lit.
    public partial class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
        public LightShadows shadows { get; set; }
        public LightType type { get; set; } = LightType.Point;
    }
}
