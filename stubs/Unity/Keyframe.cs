// Stand-in for Unity's UnityEngine.Keyframe: the members the mod calls, not the real library.

namespace UnityEngine
{
    // A curve's value at a time.
    public partial struct Keyframe
    {
        private readonly float time;
        private readonly float value;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }
}
