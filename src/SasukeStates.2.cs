/*
 * Registers the character's main state and each of its skill states as entity state types through
 * Content.AddEntityState, with one call per type and the main state first.
 */
using SasukeShippudenMod.Modules;
using SasukeShippudenMod.Survivors.SasukeShippuden.SkillStates;

namespace SasukeShippudenMod.Survivors.SasukeShippuden
{
    public static class SasukeStates
    {
        public static void Init()
        {
            Content.AddEntityState(typeof(SasukeShippudenMain));

            Content.AddEntityState(typeof(SasukeIntro));
            // A new skill state class needs its own call in this list to be registered along with
            // the others.
            Content.AddEntityState(typeof(SasukePrimary));
            Content.AddEntityState(typeof(Kusanagi));
            Content.AddEntityState(typeof(KusanagiFinisher));
            Content.AddEntityState(typeof(ChidoriBladeThrust));
            Content.AddEntityState(typeof(AirKusanagi));
            Content.AddEntityState(typeof(KusanagiDive));
            Content.AddEntityState(typeof(KatonSeals));
            Content.AddEntityState(typeof(KatonFireball));
            Content.AddEntityState(typeof(KatonGreatFireball));
            Content.AddEntityState(typeof(ChidoriGather));
            Content.AddEntityState(typeof(ChidoriRush));
            Content.AddEntityState(typeof(KirinCast));
        }
    }
}
