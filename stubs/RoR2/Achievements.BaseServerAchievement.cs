// Stand-in for the game (RoR2)'s RoR2.Achievements.BaseServerAchievement: the members the mod calls, not the real library.

namespace RoR2.Achievements
{
    // The server side of an achievement, installed while its achievement tracks it.
    public abstract partial class BaseServerAchievement
    {
        public NetworkUser networkUser;
        internal BaseAchievement achievement;

        public virtual void OnInstall() { }

        public virtual void OnUninstall() { }

        // Grants the achievement this tracker serves.
        public void Grant()
        {
            if (achievement != null) achievement.Grant();
        }
    }
}
