// Stand-in for Unity's UnityEngine.AnimationCurve: the members the mod calls, not the real library.
using System.Linq;

namespace UnityEngine
{
    // Keys kept in time order; Evaluate is linear between keys and holds the end values beyond them.
    public partial class AnimationCurve
    {
        Keyframe[] keyFrames;

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public Keyframe[] keys
        {
            get => (Keyframe[])keyFrames.Clone();
            set => keyFrames = (value ?? new Keyframe[0]).OrderBy(k => k.time).ToArray();
        }

        public int length => keyFrames.Length;

        public float Evaluate(float time)
        {
            if (keyFrames.Length == 0) return 0f;
            if (time <= keyFrames[0].time) return keyFrames[0].value;
            for (int i = 1; i < keyFrames.Length; i++)
            {
                Keyframe a = keyFrames[i - 1];
                Keyframe b = keyFrames[i];
                if (time <= b.time) return b.time > a.time ? Mathf.LerpUnclamped(a.value, b.value, (time - a.time) / (b.time - a.time)) : b.value;
            }
            return keyFrames[keyFrames.Length - 1].value;
        }

        public static AnimationCurve Constant(float timeStart, float timeEnd, float value) => Linear(timeStart, value, timeEnd, value);

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            float slope = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
        }
    }
}
