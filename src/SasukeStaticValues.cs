/*
 * Holds the character's tuning numbers, grouped by move under short headings. Almost all are
 * constants; two arrays and a Vector3 are static readonly, because C# cannot declare those as
 * const. SasukeTokens reads many of these values when it builds the skill descriptions. It prints
 * damage coefficients as whole percentages (1 becomes 100%) and prints distances, times and counts
 * through number formats. Changing one of those values therefore also changes the text players
 * read.
 */
using UnityEngine;

namespace SasukeShippudenMod.Survivors.SasukeShippuden
{
    public static class SasukeStaticValues
    {
        public const float modelScale = 1.17f;

        // the lightning side: leaping blows and the spent heat
        public const int chainTargets = 2;
        /// <summary>
        /// Printed in the passive description as a range in whole metres, next to chainTargets as a
        /// count of enemies. The format is "0", so a fractional range is rounded in the text: 12.6
        /// would read "13m".
        /// </summary>
        public const float chainRange = 15f;
        /// <summary>
        /// P multiplies by 100 and drops decimals, so 0.4 reads "40%" in both languages.
        /// </summary>
        public const float chainDamageCoefficient = 0.4f;
        public const float chainProcCoefficient = 0.3f;
        public const float heatPerBurnTick = 0.2f;
        /// <summary>
        /// Printed with format "0" as the seconds each heat point lasts, so 20 reads "20s a point".
        /// </summary>
        public const float heatLifetime = 20f;
        /// <summary>
        /// Printed with "0.##": 0.15 reads "0.15s", and a value such as 0.333 would read "0.33s".
        /// </summary>
        public const float lightningKirinRefund = 0.15f;

        // chakra control: climbing a wall for a while
        public const float climbSpeedCoefficient = 1.25f;
        public const float climbWallDistance = 0.6f;
        public const float climbLedgeBoost = 9f;

        // the Kusanagi combo, per beat, and the Chidori-to thrust it ends on
        public static readonly float[] kusanagiDurations = new float[] { 0.38f, 0.55f, 0.7f, 0.42f, 0.95f };
        /// <summary>
        /// This array and kusanagiDurations above both hold five entries. A const cannot be an
        /// array, so they are static readonly. That fixes only the array references; the elements
        /// can still be written.
        /// </summary>
        public static readonly float[] kusanagiSteps = new float[] { 0.5f, 0.8f, 1f, 0.8f, 1f };
        /// <summary>
        /// This coefficient and the next four fill comboBlows in SasukeTokens. The smallest and
        /// largest of them give the Kusanagi description's range: the 0.7 kick and the 1.8 fourth
        /// blow make it "70-180%".
        /// </summary>
        public const float kusanagiJabDamageCoefficient = 1.6f;
        public const float kusanagiCutDamageCoefficient = 1f;
        public const float kusanagiKickDamageCoefficient = 0.7f;
        public const float kusanagiDrawCutDamageCoefficient = 1.3f;
        public const float kusanagiFourthDamageCoefficient = 1.8f;
        /// <summary>
        /// This coefficient is not in comboBlows, and neither is the fire coefficient below it, so
        /// neither changes the range printed for the combo.
        /// </summary>
        public const float kusanagiFinisherCutDamageCoefficient = 1f;
        public const float kusanagiFireDamageCoefficient = 3.5f;
        public const float kusanagiFireRadius = 4f;
        public const float kusanagiFireDistance = 4.5f;
        /// <summary>
        /// Printed as the thrust's damage, "450%". thrustLength is printed as the length of its
        /// line in whole metres.
        /// </summary>
        public const float thrustDamageCoefficient = 4.5f;
        public const float thrustLunge = 6f;
        public const float thrustLength = 8f;
        public const float thrustWidth = 3.6f;

        public const float thrustAimRange = 14f;
        public const float thrustAimAngle = 20f;
        public const float thrustAimStop = 1.6f;
        public const float thrustBehind = 1f;
        public const float thrustHeight = 3.6f;
        public const float kusanagiFinisherForce = 800f;
        public const float kusanagiFinisherKillForce = 2000f;
        public const float thrustDuration = 0.7f;
        public const float sheatheDelay = 0.12f;
        public const float sheatheDuration = 0.45f;
        public const float kusanagiMoveSlow = 0.18f;
        public const float kusanagiReachBonus = 0.4f;

        // the air
        public static readonly float[] airDurations = new float[] { 0.5f, 0.55f, 0.5f };
        /// <summary>
        /// The air combo's durations above hold three entries, against five for the ground combo.
        /// None of the air values appear in any description.
        /// </summary>
        public const float airCutDamageCoefficient = 0.9f;
        public const float airFlurryDamageCoefficient = 0.6f;
        public const float airCutKickDamageCoefficient = 1f;
        public const float airFallSpeed = 2f;
        public const float airHoldTime = 0.6f;
        public const float airFollowRange = 10f;
        public const float airFollowAngle = 25f;
        public const float airFollowStop = 2f;
        public const float airFollowMax = 5f;
        public const float airFollowPercentTime = 0.3f;
        public const float airDiveAimAngle = 35f;

        // the dive
        public const float diveDamageCoefficient = 3f;
        /// <summary>
        /// This radius and diveDamageCoefficient above are the two dive numbers the Kusanagi
        /// description prints, as "5m" and "300%".
        /// </summary>
        public const float diveRadius = 5f;
        public const float diveSpeed = 38f;
        public const float diveMaxDuration = 2.5f;

        // Katon
        public const float katonCooldown = 5f;
        public const float katonTapTime = 0.2f;
        public const float katonSealsDuration = 0.25f;
        public const float katonMoveSlow = 1f;

        public const float fireballDuration = 0.5f;
        public const float fireballDamageCoefficient = 5f;
        public const float fireballRadius = 6f;
        public const float fireballSpeed = 70f;
        public const float fireballLifetime = 1.5f;

        public const float groundFireDuration = 3f;
        public const float groundFireInterval = 0.5f;
        public const float groundFireDamageCoefficient = 0.3f;
        public const float groundFireRadius = 5f;
        public const float groundFireProcCoefficient = 0.2f;
        public const float groundFireReach = 3f;

        public const float greatFireballDuration = 0.7f;
        public const float greatFireballDamageCoefficient = 8f;
        /// <summary>
        /// The Katon hold text prints this as the damage dealt while rolling through enemies
        /// ("300%"). It prints the two values around it as the burst: "800%" in "12m".
        /// </summary>
        public const float greatFireballPassDamageCoefficient = 3f;
        public const float greatFireballRadius = 12f;
        public const float greatFireballSpeed = 32f;
        public const float greatFireballDistance = 45f;
        public const float greatFireballScale = 4.5f;
        public const float greatFireballWidth = 8.5f;
        public const float greatFireballWake = 4f;
        public const float greatFireballGroundRadius = 9f;

        // Chidori
        public const float chidoriCooldown = 5f;

        /// <summary>
        /// Printed as a plain integer at the end of the Chidori description, "2 charges".
        /// </summary>
        public const int chidoriCharges = 2;
        public const float chidoriGatherDuration = 0.1f;
        public const float chidoriDistance = 20f;
        public const float chidoriSpeed = 54f;
        public const float chidoriDamageCoefficient = 3f;
        public const float chidoriBurstDamageCoefficient = 2f;
        public const float chidoriBurstRadius = 4f;
        public const float chidoriBossContactRadius = 2f;
        public const float chidoriEndDuration = 0.35f;
        public const float chidoriEndRecover = 0.12f;

        // Kirin
        public const float kirinCooldown = 10f;
        public const float kirinCastDuration = 0.45f;
        public const float kirinStrikeDelay = 0.6f;
        public const float kirinRange = 60f;
        public const float kirinDamageCoefficient = 10f;
        public const float kirinRadius = 9f;
        /// <summary>
        /// Printed with "0.#" as the radius added per heat point, with kirinMaxRadius printed as
        /// its cap. A finer step such as 0.24 would show as "0.2".
        /// </summary>
        public const float kirinRadiusPerHeat = 0.1f;
        public const float kirinMaxRadius = 15f;
        /// <summary>
        /// The Kirin text promises one bolt of kirinStormBoltDamageCoefficient, "200%", for every 2
        /// heat points.
        /// </summary>
        public const float kirinHeatPerBolt = 2f;
        public const int kirinMaxBolts = 24;
        public const float kirinStormBaseDuration = 2f;
        public const float kirinStormBoltTime = 0.1f;
        public const float kirinStormMaxDuration = 4.4f;
        public const float kirinStormBoltDamageCoefficient = 2f;
        public const float kirinStormBoltRadius = 3f;
        public const float kirinHeatedMultiplier = 1.5f;
        public const int kirinBondStormBolts = 6;
        public const float kirinBondStormDuration = 4f;

        public const float kirinAmaterasuHeat = 20f;

        // Chidori Eisō (lightning spear)
        public const float eisoCooldown = 10f;
        public const float eisoGatherDuration = 0.3f;
        public const float eisoRecover = 0.55f;
        public const float eisoRange = 45f;
        public const float eisoRadius = 1.4f;
        public const float eisoLineDamageCoefficient = 4f;
        public const float eisoBlastDamageCoefficient = 8f;
        /// <summary>
        /// P prints this as "+30%" burst damage per heat point. The radius step two lines down uses
        /// "0.##" and keeps both decimals, "+0.12m".
        /// </summary>
        public const float eisoBlastDamagePerHeat = 0.3f;
        public const float eisoBlastRadius = 5f;
        public const float eisoBlastRadiusPerHeat = 0.12f;
        public const float eisoMaxBlastRadius = 11f;
        /// <summary>
        /// Printed with "0" as the heat needed for each branch, "every 4 points".
        /// </summary>
        public const float eisoHeatPerBranch = 4f;
        public const int eisoMaxBranches = 12;
        public const float eisoBranchDamageCoefficient = 2f;
        public const float eisoBranchReach = 10f;
        public const float eisoBranchRadius = 2f;

        // Summoning: Snake Manda ("Daija")
        public const float mandaCooldown = 10f;

        /// <summary>
        /// The Manda description adds this to mandaHoldDuration and prints the sum as one
        /// invulnerable time: 2.1 + 0.4 reads "2.5s" under "0.#".
        /// </summary>
        public const float mandaWrapDuration = 2.1f;
        public const float mandaHoldDuration = 0.4f;

        public const float mandaExitInvulnerable = 1f;
        public const float mandaHissDuration = 0.3f;
        public const float mandaHissReach = 0.45f;
        public const float mandaPushInterval = 0.5f;
        public const float mandaPushDamageCoefficient = 1f;
        public const float mandaPushRadius = 6f;
        public const float mandaPushForce = 2400f;
        public const float mandaChargeDistance = 22f;
        public const float mandaChargeDuration = 0.85f;
        public const float mandaDamageCoefficient = 6f;
        public const float mandaSlamDamageCoefficient = 5f;
        public const float mandaSlamRadius = 8f;
        public const float mandaBurrowSpeed = 30f;
        public const float mandaScale = 1.5f;
        public const float mandaGirth = 1.25f;

        public const float mandaCoilRadius = 1.6f;
        /// <summary>
        /// A Vector3 cannot be const, so this is static readonly and is built once, when the
        /// class's static fields are initialised.
        /// </summary>
        public static readonly Vector3 mandaCrushBox = new Vector3(5.5f, 4f, 5.5f);
    }
}
