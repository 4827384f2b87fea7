using RoR2;
using RoR2.Achievements;

namespace SasukeShippudenMod.Modules.Achievements
{
    /// <summary>
    /// Granted when a run ends in a win or in obliteration, played as the required body, at a
    /// difficulty coefficient of at least the required one (3 is Monsoon).
    /// </summary>
    public abstract class BaseMasteryAchievement : BaseAchievement
    {
        public abstract string RequiredCharacterBody { get; }
        public abstract float RequiredDifficultyCoefficient { get; }

        public override BodyIndex LookUpRequiredBodyIndex()
        {
            return BodyCatalog.FindBodyIndex(RequiredCharacterBody);
        }

        /// <summary>
        /// The run's end is only listened to while the player is the required body.
        /// </summary>
        public override void OnBodyRequirementMet()
        {
            base.OnBodyRequirementMet();
            Run.onClientGameOverGlobal += OnClientGameOver;
        }

        public override void OnBodyRequirementBroken()
        {
            Run.onClientGameOverGlobal -= OnClientGameOver;
            base.OnBodyRequirementBroken();
        }

        private void OnClientGameOver(Run run, RunReport runReport)
        {
            GameEndingDef ending = runReport.gameEnding;
            if (!ending || !(ending.isWin || ending == RoR2Content.GameEndings.ObliterationEnding))
            {
                return;
            }
            DifficultyDef difficulty = DifficultyCatalog.GetDifficultyDef(runReport.ruleBook.FindDifficulty());
            if (difficulty != null && difficulty.scalingValue >= RequiredDifficultyCoefficient)
            {
                Grant();
            }
        }
    }
}
