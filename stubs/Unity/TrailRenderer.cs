// Stand-in for Unity's UnityEngine.TrailRenderer: the members the mod calls, not the real library.

namespace UnityEngine
{
    // Stores its settings; nothing is drawn.
    public partial class TrailRenderer : Renderer
    {
        public bool emitting { get; set; } = true;
        public float minVertexDistance { get; set; } = 0.1f;
        public float time { get; set; } = 5f;
        public AnimationCurve widthCurve { get; set; } = AnimationCurve.Constant(0f, 1f, 1f);
        public float widthMultiplier { get; set; } = 1f;
    }
}
