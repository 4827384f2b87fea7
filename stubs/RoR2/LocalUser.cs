// Stand-in for the game (RoR2)'s RoR2.LocalUser and LocalUserManager: the player at this machine, not the real library.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace RoR2
{
    /// <summary>
    /// The player at this machine. Each Update (through RoR2Application) it looks at the body its
    /// network user drives and raises onBodyChanged when that body changes (spawned, replaced,
    /// destroyed).
    /// </summary>
    internal class LocalUser
    {
        public NetworkUser currentNetworkUser;
        public CharacterBody cachedBody { get; private set; }

        public event Action onBodyChanged;

        internal void RebuildControlChain()
        {
            CharacterBody body = currentNetworkUser ? currentNetworkUser.GetCurrentBody() : null;
            if (ReferenceEquals(body, cachedBody)) return;
            cachedBody = body;
            onBodyChanged?.Invoke();
        }
    }

    internal static class LocalUserManager
    {
        private static readonly List<LocalUser> localUsersList = new List<LocalUser>();

        public static ReadOnlyCollection<LocalUser> readOnlyLocalUsersList { get; } = new ReadOnlyCollection<LocalUser>(localUsersList);

        public static LocalUser GetFirstLocalUser() => localUsersList.Count > 0 ? localUsersList[0] : null;

        // The achievements are installed for each user added.
        internal static void AddUser(LocalUser localUser)
        {
            localUsersList.Add(localUser);
            AchievementManager.Install(localUser);
        }

        internal static void Update()
        {
            foreach (LocalUser localUser in localUsersList) localUser.RebuildControlChain();
        }
    }
}
