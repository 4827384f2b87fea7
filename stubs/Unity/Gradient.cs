// Stand-in for Unity's UnityEngine.Gradient: the members the mod calls, not the real library.

namespace UnityEngine
{
    // Holds its keys; nothing is drawn with it here.
    public partial class Gradient
    {
        public Gradient()
        {
        }

        private GradientColorKey[] colorKeys = new GradientColorKey[0];

        private GradientAlphaKey[] alphaKeys = new GradientAlphaKey[0];

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }
    }
}
