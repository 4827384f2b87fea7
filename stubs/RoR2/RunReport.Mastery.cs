// Stand-in for the game (RoR2)'s RoR2.RunReport: how a run ended and on which rules, not the real library.

namespace RoR2
{
    public partial class RunReport
    {
        public GameEndingDef gameEnding;
        public RuleBook ruleBook = new RuleBook();
    }
}
