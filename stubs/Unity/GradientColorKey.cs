// Stand-in for Unity's UnityEngine.GradientColorKey: the members the mod calls, not the real library.

namespace UnityEngine
{
    public partial struct GradientColorKey
    {
        private readonly Color color;
        private readonly float time;

        public GradientColorKey(Color col, float time)
        {
            color = col;
            this.time = time;
        }
    }
}
