// Stand-in for Unity's UnityEngine.GradientAlphaKey: the members the mod calls, not the real library.

namespace UnityEngine
{
    public partial struct GradientAlphaKey
    {
        private readonly float alpha;
        private readonly float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }
}
