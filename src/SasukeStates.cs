/*
 * Registers the survivor's entity states by handing each SkillStates type to
 * Content.AddEntityState in one static Init.
 */
using SasukeShippudenMod.Modules;

namespace SasukeShippudenMod.Survivors.SasukeShippuden
{
    public static class SasukeStates
    {
        /// <summary>
        /// Seventeen types are listed, with one call each; a new state class needs its own line
        /// here to be registered through this method.
        /// </summary>
        public static void Init()
        {
            // The main and intro states come first, then the skill states grouped by move.
            Content.AddEntityState(typeof(SkillStates.SasukeShippudenMain));
            Content.AddEntityState(typeof(SkillStates.SasukeIntro));
            Content.AddEntityState(typeof(SkillStates.SasukePrimary));
            Content.AddEntityState(typeof(SkillStates.Kusanagi));
            Content.AddEntityState(typeof(SkillStates.KusanagiFinisher));
            Content.AddEntityState(typeof(SkillStates.ChidoriBladeThrust));
            Content.AddEntityState(typeof(SkillStates.AirKusanagi));
            Content.AddEntityState(typeof(SkillStates.KusanagiDive));
            Content.AddEntityState(typeof(SkillStates.KatonSeals));
            Content.AddEntityState(typeof(SkillStates.KatonFireball));
            Content.AddEntityState(typeof(SkillStates.KatonGreatFireball));
            Content.AddEntityState(typeof(SkillStates.ChidoriGather));
            Content.AddEntityState(typeof(SkillStates.ChidoriRush));
            Content.AddEntityState(typeof(SkillStates.KirinCast));
            Content.AddEntityState(typeof(SkillStates.ChidoriEiso));
            Content.AddEntityState(typeof(SkillStates.KuchiyoseManda));
            Content.AddEntityState(typeof(SkillStates.MandaRelease));
        }
    }
}
