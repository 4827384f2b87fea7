// Stand-in for the game (RoR2)'s RoR2.Achievements.BaseAchievement: the members the mod calls, not the real library.
using System;

namespace RoR2.Achievements
{
    /// <summary>
    /// An achievement installed for a local user (AchievementManager). With a required body
    /// (LookUpRequiredBodyIndex), OnBodyRequirementMet runs when the user's body becomes one of
    /// that kind and OnBodyRequirementBroken when it stops. SetServerTracked(true) installs the
    /// server tracker named by the attribute; its Grant grants this achievement.
    /// </summary>
    public abstract partial class BaseAchievement
    {
        internal LocalUser localUser;
        internal AchievementDef achievementDef;

        private BodyIndex requiredBodyIndex = BodyIndex.None;
        private bool meetsBodyRequirement;

        private BaseServerAchievement serverAchievement;

        internal void OnInstall()
        {
            requiredBodyIndex = LookUpRequiredBodyIndex();
            if (requiredBodyIndex == BodyIndex.None || localUser == null) return;
            localUser.onBodyChanged += HandleBodyChanged;
            HandleBodyChanged();
        }

        internal void OnUninstall()
        {
            if (localUser != null) localUser.onBodyChanged -= HandleBodyChanged;
            if (meetsBodyRequirement)
            {
                meetsBodyRequirement = false;
                OnBodyRequirementBroken();
            }
            SetServerTracked(false);
        }

        public virtual BodyIndex LookUpRequiredBodyIndex() => BodyIndex.None;

        public virtual void OnBodyRequirementMet() { }

        public virtual void OnBodyRequirementBroken() { }

        private void HandleBodyChanged()
        {
            CharacterBody body = localUser.cachedBody;
            // As the game, which goes by the master's last body: a player whose body is gone (dead,
            // obliterated) still counts as that kind until a body of another kind spawns.
            if (!body) return;
            bool meets = body.bodyIndex == requiredBodyIndex;
            if (meets == meetsBodyRequirement) return;
            meetsBodyRequirement = meets;
            if (meets) OnBodyRequirementMet();
            else OnBodyRequirementBroken();
        }

        public void SetServerTracked(bool shouldTrack)
        {
            if (shouldTrack && serverAchievement == null && achievementDef != null && achievementDef.serverTrackerType != null)
            {
                serverAchievement = (BaseServerAchievement)Activator.CreateInstance(achievementDef.serverTrackerType, true);
                serverAchievement.achievement = this;
                serverAchievement.networkUser = localUser != null ? localUser.currentNetworkUser : null;
                serverAchievement.OnInstall();
            }
            else if (!shouldTrack && serverAchievement != null)
            {
                BaseServerAchievement leaving = serverAchievement;
                serverAchievement = null;
                leaving.OnUninstall();
            }
        }
    }
}
