// Stand-in for Unity's UnityEngine.Time: the members the mod calls, not the real library.

namespace UnityEngine
{
    // The world's clock: World.Tick advances it one fixed step (1/60 s) at a time, every frame
    // being one fixed step, so deltaTime is fixedDeltaTime and time is fixedTime.
    public partial class Time
    {
        public static float deltaTime { get; set; } = 1f / 60f;
        public static float fixedDeltaTime { get; set; } = 1f / 60f;
        public static float fixedTime { get; set; }
        public static float time { get; set; }
        public static float unscaledTime { get; set; }
    }
}
