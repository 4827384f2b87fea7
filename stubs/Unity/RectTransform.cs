// Stand-in for Unity's UnityEngine.RectTransform: the members the mod calls, not the real library.

namespace UnityEngine
{
    /// <summary>
    /// A transform with a UI rectangle: stored anchors, pivot and size; the rectangle is sizeDelta
    /// around the pivot (no layout: anchors don't stretch it), in the transform's local space.
    /// </summary>
    public partial class RectTransform : Transform
    {
        internal RectTransform()
        {
        }

        public Vector2 anchoredPosition { get; set; }
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);

        // Bottom left, top left, top right, bottom right, in world space.
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            fourCornersArray[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0f));
            fourCornersArray[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0f));
            fourCornersArray[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0f));
            fourCornersArray[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0f));
        }
    }
}
