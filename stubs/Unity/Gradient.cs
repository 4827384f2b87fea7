// Stand-in for Unity's UnityEngine.Gradient: the members the mod calls, not the real library.

namespace UnityEngine
{
    // Holds its keys; nothing is drawn with it here.
    public partial class Gradient
    {
        public Gradient()
        {
        }

        public GradientColorKey[] colorKeys { get; set; } = new GradientColorKey[0];

        public GradientAlphaKey[] alphaKeys { get; set; } = new GradientAlphaKey[0];

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }
    }
}
