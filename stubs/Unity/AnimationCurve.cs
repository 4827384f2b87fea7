// Stand-in for Unity's UnityEngine.AnimationCurve: the members the mod calls, not the real library.

namespace UnityEngine
{
    // A curve over time, kept as its keys; nothing here samples it (trails and lines are not drawn).
    public partial class AnimationCurve
    {
        private readonly Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public static AnimationCurve Constant(float timeStart, float timeEnd, float value) => Linear(timeStart, value, timeEnd, value);

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd) => new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
    }
}
