// Stand-in for the game (RoR2)'s BaseAchievement.Grant: the member the mastery achievement calls, not the real library.

namespace RoR2.Achievements
{
    public abstract partial class BaseAchievement
    {
        /// <summary>
        /// Stand-in record: set once the achievement has been granted.
        /// </summary>
        internal bool granted;

        public void Grant()
        {
            granted = true;
        }
    }
}
