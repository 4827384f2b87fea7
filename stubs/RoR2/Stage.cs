// Stand-in for the game (RoR2)'s RoR2.Stage: the members the mod calls, not the real library.
using System;
using UnityEngine;

namespace RoR2
{
    /// <summary>
    /// The stage being played: a flat ground at y = 0 (the physics stand-in's), with players
    /// spawning at the origin. Run.Start and Run.AdvanceStage begin one, raising onServerStageBegin
    /// (the local player hosts).
    /// </summary>
    public partial class Stage : MonoBehaviour
    {
        public static Stage instance { get; private set; }

        public static event Action<Stage> onServerStageBegin;

        internal Vector3 spawnPosition = Vector3.zero;

        internal static Stage Begin()
        {
            if (instance) Destroy(instance.gameObject);
            instance = new GameObject("Stage").AddComponent<Stage>();
            onServerStageBegin?.Invoke(instance);
            return instance;
        }
    }
}
