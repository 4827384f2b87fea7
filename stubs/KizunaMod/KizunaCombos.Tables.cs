// Stand-in for the KizunaMod framework's combo data: one table per combo, not the real framework's.
// tables the tests read too, for the values a bond's hits should carry.
// The values are this stand-in's own, chosen from what each part reads: times in seconds from the
// part's start, distances in metres, counts, damage coefficients of the player's damage, the final
// blast's radius and the combo's length. They are not the real framework's numbers.
using System.Collections.Generic;

namespace KizunaMod
{
    public static partial class KizunaCombos
    {
        /// <summary>Each combo's table, by combo name, handed to both halves as the combo begins.</summary>
        public static readonly Dictionary<string, KizunaCombo> tables = new Dictionary<string, KizunaCombo>
        {
            ["RasenganChidori"] = new KizunaCombo
            {
                duration = 2f, damage = 10f, radius = 6f, ["standSide"] = 1f, ["standDistance"] = 8f, ["clashDistance"] = 2f,
                ["form"] = 0.1f, ["charge"] = 0.5f, ["clash"] = 1f, ["thrust"] = 1.3f, ["burst"] = 1.6f
            },
            ["HawkCrossCut"] = new KizunaCombo
            {
                duration = 2f, damage = 9f, radius = 6f, ["backOffset"] = 2f, ["startBefore"] = 4f, ["flashA"] = 0.1f,
                ["cutCount"] = 5f, ["cuts"] = 0.3f, ["cutInterval"] = 0.1f, ["cutRadius"] = 4f, ["cutReach"] = 3f,
                ["cutDamage"] = 2f, ["sheathe"] = 1.2f, ["endSide"] = 2f, ["endBefore"] = 3f, ["cross"] = 1.3f, ["burst"] = 1.5f
            },
            ["Goemon"] = new KizunaCombo
            {
                duration = 2.5f, damage = 8f, radius = 7f, ["standSide"] = 1f, ["standDistance"] = 6f, ["seals"] = 0.1f,
                ["breath"] = 0.5f, ["wave"] = 0.7f, ["waveWidth"] = 6f, ["flood"] = 1f, ["ticks"] = 4f, ["tickDamage"] = 0.5f,
                ["burst"] = 2f
            },
            ["LightningCage"] = new KizunaCombo
            {
                duration = 2.5f, damage = 10f, radius = 6f, ["kunaiCount"] = 6f, ["ringRadius"] = 5f, ["sasukeSide"] = 2f,
                ["standDistance"] = 8f, ["gather"] = 0.2f, ["dash"] = 0.5f, ["fence"] = 1f, ["fenceInterval"] = 0.25f,
                ["fenceDamage"] = 1f, ["kirin"] = 1.2f, ["strike"] = 1.8f
            },
            ["WindAndFire"] = new KizunaCombo
            {
                duration = 2.5f, damage = 8f, radius = 6f, ["standSide"] = 1f, ["standDistance"] = 6f, ["katon"] = 0.1f,
                ["breath"] = 0.6f, ["ignite"] = 1f, ["fireTicks"] = 2f, ["fireDamage"] = 0.5f, ["vortexHeight"] = 1f,
                ["vortexRadius"] = 4f, ["whirlHeight"] = 6f, ["burst"] = 2f
            },
            ["ChibakuKirin"] = new KizunaCombo
            {
                duration = 2.5f, damage = 10f, radius = 7f, ["standSide"] = 1f, ["standDistance"] = 6f, ["coreHeight"] = 4f,
                ["kirin"] = 0.2f, ["bolts"] = 0.5f, ["boltCount"] = 3f, ["boltInterval"] = 0.2f, ["boltDamage"] = 1f,
                ["strike"] = 1.4f, ["burst"] = 1.8f
            },
            ["MirrorFireball"] = new KizunaCombo
            {
                duration = 2.6f, damage = 9f, radius = 6f, ["sasukeSide"] = 2f, ["standDistance"] = 8f, ["mirrors"] = 3f,
                ["mirrorRadius"] = 3f, ["katon"] = 0.1f, ["breath"] = 0.5f, ["bounceGap"] = 0.2f, ["bounceRadius"] = 4f,
                ["bounceDamage"] = 1f, ["close"] = 1.4f, ["fireTicks"] = 2f, ["fireDamage"] = 0.5f, ["chidori"] = 1.6f,
                ["dash"] = 1.8f, ["hit"] = 2.2f
            },
            ["WaterKirin"] = new KizunaCombo
            {
                duration = 2.2f, damage = 10f, radius = 7f, ["sasukeSide"] = 2f, ["standDistance"] = 8f, ["kirin"] = 0.1f,
                ["charge"] = 0.4f, ["boltTicks"] = 2f, ["boltDamage"] = 1f, ["dive"] = 0.8f, ["impact"] = 1f,
                ["impactRadius"] = 5f, ["impactDamage"] = 3f, ["flood"] = 1.2f, ["floodTicks"] = 2f, ["floodRadius"] = 8f,
                ["floodDamage"] = 0.5f, ["leap"] = 1.5f, ["burst"] = 1.8f
            },
        };
    }
}
