// Stand-in for the game (RoR2)'s RoR2.AchievementManager and AchievementDef: finding, installing and granting achievements, not the real library.
// NewProfile only the tests call, to start from a profile with nothing earned.
using System;
using System.Collections.Generic;
using System.Reflection;
using RoR2.Achievements;

namespace RoR2
{
    // One [RegisterAchievement] class as found.
    public class AchievementDef
    {
        internal string identifier;
        public string unlockableRewardIdentifier;
        internal Type type;
        internal Type serverTrackerType;
    }

    /// <summary>
    /// Finds the [RegisterAchievement] classes in the assemblies marked
    /// [assembly: HG.Reflection.SearchableAttribute.OptIn] when the content loads. Each local
    /// user gets one instance of each achievement not yet granted (OnInstall). Each Update the
    /// granted ones (BaseAchievement.Grant) are recorded, their unlockables unlocked, and they
    /// are uninstalled, as the game does after a grant. The host reads grantedAchievements and
    /// unlockedUnlockables.
    /// </summary>
    public static class AchievementManager
    {
        private static readonly List<AchievementDef> achievementDefs = new List<AchievementDef>();
        private static readonly List<BaseAchievement> installed = new List<BaseAchievement>();

        // Identifiers of the granted achievements and names of the unlocked unlockables, in order.
        public static readonly List<string> grantedAchievements = new List<string>();
        public static readonly List<string> unlockedUnlockables = new List<string>();

        public static AchievementDef GetAchievementDef(string identifier) => achievementDefs.Find(def => def.identifier == identifier);

        internal static void Init()
        {
            achievementDefs.Clear();
            foreach (Type type in Searchable.Types())
            {
                RegisterAchievementAttribute attribute = type.GetCustomAttribute<RegisterAchievementAttribute>(false);
                if (attribute == null || !typeof(BaseAchievement).IsAssignableFrom(type) || type.IsAbstract) continue;
                achievementDefs.Add(new AchievementDef
                {
                    identifier = attribute.identifier,
                    unlockableRewardIdentifier = attribute.unlockableRewardIdentifier,
                    type = type,
                    serverTrackerType = attribute.serverTrackerType
                });
            }
        }

        internal static void Install(LocalUser localUser)
        {
            foreach (AchievementDef def in achievementDefs)
            {
                if (grantedAchievements.Contains(def.identifier)) continue;
                BaseAchievement achievement = (BaseAchievement)Activator.CreateInstance(def.type, true);
                achievement.achievementDef = def;
                achievement.localUser = localUser;
                installed.Add(achievement);
                achievement.OnInstall();
            }
        }

        // Host entry: a fresh user profile with nothing granted. The installed achievements are
        // uninstalled, the grants forgotten, and every achievement installed again for each local user.
        public static void NewProfile()
        {
            foreach (BaseAchievement achievement in installed.ToArray()) achievement.OnUninstall();
            installed.Clear();
            grantedAchievements.Clear();
            unlockedUnlockables.Clear();
            foreach (LocalUser localUser in LocalUserManager.readOnlyLocalUsersList) Install(localUser);
        }

        internal static void Update()
        {
            foreach (BaseAchievement achievement in installed.ToArray())
            {
                if (!achievement.granted) continue;
                installed.Remove(achievement);
                AchievementDef def = achievement.achievementDef;
                grantedAchievements.Add(def.identifier);
                if (!string.IsNullOrEmpty(def.unlockableRewardIdentifier)) unlockedUnlockables.Add(def.unlockableRewardIdentifier);
                achievement.OnUninstall();
            }
        }
    }

    // The types of the assemblies that opt in to the game's attribute search.
    internal static class Searchable
    {
        internal static IEnumerable<Type> Types()
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.GetCustomAttribute<HG.Reflection.SearchableAttribute.OptIn>() == null) continue;
                Type[] types;
                try { types = assembly.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = Array.FindAll(e.Types, t => t != null); }
                foreach (Type type in types) yield return type;
            }
        }
    }
}
