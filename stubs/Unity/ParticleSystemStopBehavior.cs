// Stand-in for Unity's UnityEngine.ParticleSystemStopBehavior: the members the mod calls, not the real library.

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior
    {
        StopEmitting = 1,
    }
}
