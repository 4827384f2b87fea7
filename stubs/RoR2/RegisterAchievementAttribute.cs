// Stand-in for the game (RoR2)'s RoR2.RegisterAchievementAttribute: the members the mod calls, not the real library.
using System;

namespace RoR2
{
    // Marks a BaseAchievement class: AchievementManager finds it in the assemblies that opt in.
    [AttributeUsage(AttributeTargets.Class)]
    public class RegisterAchievementAttribute : HG.Reflection.SearchableAttribute
    {
        internal readonly string identifier;
        internal readonly string unlockableRewardIdentifier;
        internal readonly Type serverTrackerType;

        public RegisterAchievementAttribute(string identifier, string unlockableRewardIdentifier, string prerequisiteAchievementIdentifier, uint lunarCoinReward, Type serverTrackerType = null)
        {
            this.identifier = identifier;
            this.unlockableRewardIdentifier = unlockableRewardIdentifier;
            this.serverTrackerType = serverTrackerType;
        }
    }
}
