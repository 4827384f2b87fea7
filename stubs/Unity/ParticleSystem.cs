// Stand-in for Unity's UnityEngine.ParticleSystem: the members the mod calls, not the real library.

namespace UnityEngine
{
    /// <summary>
    /// Stores its settings; no particles. As in Unity, the modules are views: setting a module's
    /// property writes through to the system.
    /// </summary>
    public partial class ParticleSystem : Component
    {
        bool emissionEnabled = true;
        bool prewarm;
        MinMaxGradient startColor = new MinMaxGradient(Color.white, Color.white);
        bool isPlaying = true;

        public EmissionModule emission => new EmissionModule(this);

        public MainModule main => new MainModule(this);

        /// <summary>
        /// stopBehavior is ignored here. Unity's StopEmittingAndClear also removes live particles,
        /// of which this stub has none.
        /// </summary>
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            isPlaying = false;
            if (!withChildren) return;
            foreach (ParticleSystem child in GetComponentsInChildren<ParticleSystem>(true)) child.isPlaying = false;
        }

        public partial struct EmissionModule
        {
            readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system)
            {
                this.system = system;
            }

            public bool enabled
            {
                get => system.emissionEnabled;
                set => system.emissionEnabled = value;
            }
        }

        public partial struct MainModule
        {
            readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public bool prewarm
            {
                get => system.prewarm;
                set => system.prewarm = value;
            }

            public MinMaxGradient startColor
            {
                get => system.startColor;
                set => system.startColor = value;
            }
        }

        public partial struct MinMaxGradient
        {
            private readonly Color colorMin;
            private readonly Color colorMax;

            public MinMaxGradient(Color min, Color max)
            {
                colorMin = min;
                colorMax = max;
            }
        }
    }
}
