// Stand-in for the game (RoR2)'s RoR2.RoR2Application: the members the mod calls, not the real library.
using System;
using BepInEx.Configuration;
using UnityEngine;

namespace RoR2
{
    /// <summary>
    /// The game's application object, made when the content loads (ContentManager.LoadContentPacks)
    /// or a run starts. Its fixed step raises onFixedUpdate; its Update follows the local user's
    /// body and records achievement grants; its LateUpdate lets go the keys pressed for one tick.
    /// onLoad is raised once the catalogs are built.
    /// </summary>
    public partial class RoR2Application : MonoBehaviour
    {
        public static RoR2Application instance { get; private set; }

        public static event Action onLoad;
        public static event Action onFixedUpdate;

        internal static RoR2Application EnsureInstance()
        {
            if (!instance) instance = new GameObject("RoR2Application").AddComponent<RoR2Application>();
            return instance;
        }

        internal static void RaiseOnLoad() => onLoad?.Invoke();

        private void Awake()
        {
            instance = this;
        }

        private void FixedUpdate()
        {
            onFixedUpdate?.Invoke();
        }

        private void Update()
        {
            LocalUserManager.Update();
            AchievementManager.Update();
        }

        private void LateUpdate()
        {
            KeyboardShortcut.EndTick();
        }
    }
}
