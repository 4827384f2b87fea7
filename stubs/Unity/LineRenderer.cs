// Stand-in for Unity's UnityEngine.LineRenderer: the members the mod calls, not the real library.

namespace UnityEngine
{
    // Stores its points and settings; nothing is drawn.
    public partial class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[0];

        public int positionCount
        {
            get => positions.Length;
            set
            {
                var resized = new Vector3[Mathf.Max(0, value)];
                System.Array.Copy(positions, resized, Mathf.Min(positions.Length, resized.Length));
                positions = resized;
            }
        }

        public void SetPosition(int index, Vector3 position) => positions[index] = position;

        public void SetPositions(Vector3[] positions)
        {
            // This grows positionCount to fit the array. Unity's SetPositions leaves positionCount
            // unchanged, so there it must be set first.
            if (positions.Length > positionCount) positionCount = positions.Length;
            System.Array.Copy(positions, this.positions, positions.Length);
        }

        public LineAlignment alignment { get; set; }
        public Gradient colorGradient { get; set; } = new Gradient();
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public int numCapVertices { get; set; }
        public int numCornerVertices { get; set; }
        public LineTextureMode textureMode { get; set; }
        public bool useWorldSpace { get; set; } = true;
        public AnimationCurve widthCurve { get; set; } = AnimationCurve.Constant(0f, 1f, 1f);
        public float widthMultiplier { get; set; } = 1f;
    }
}
