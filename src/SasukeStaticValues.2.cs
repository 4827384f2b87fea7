/*
 * Collects the character's tuning numbers as constants and a few read-only arrays: scale, chain
 * lightning, heat, climbing, and each skill's damage, timing, reach and cooldown. Nothing here
 * computes anything. Other code reads these values, so changing one shifts behavior wherever it is
 * used.
 */
using RoR2;
using UnityEngine;

namespace SasukeShippudenMod.Survivors.SasukeShippuden
{
    public static class SasukeStaticValues
    {
        public const float modelScale = 1.17f;

        /// <summary>
        /// Figures named Coefficient are multipliers, so 0.4 means 40 percent of whatever value
        /// they scale.
        /// </summary>
        public const int chainTargets = 2;
        public const float chainRange = 15f;
        public const float chainDamageCoefficient = 0.4f;
        public const float chainProcCoefficient = 0.3f;

        /// <summary>
        /// At 0.2 heat per burn tick, 10 ticks add 2 heat, the same amount that kirinHeatPerBolt
        /// gives for one Kirin storm bolt.
        /// </summary>
        public const float heatPerBurnTick = 0.2f;
        public const float heatLifetime = 20f;

        public const float lightningKirinRefund = 0.15f;

        public const float climbSpeedCoefficient = 1.25f;
        public const float climbWallDistance = 0.6f;
        public const float climbLedgeBoost = 9f;

        public const float kusanagiJabDamageCoefficient = 1.6f;
        public const float kusanagiCutDamageCoefficient = 1f;
        public const float kusanagiKickDamageCoefficient = 0.7f;
        public const float kusanagiDrawCutDamageCoefficient = 1.3f;
        public const float kusanagiFourthDamageCoefficient = 1.8f;
        public const float kusanagiFinisherCutDamageCoefficient = 1f;
        public const float kusanagiFireDamageCoefficient = 3.5f;
        public const float kusanagiFireRadius = 4f;
        public const float kusanagiFireDistance = 4.5f;

        public const float thrustDamageCoefficient = 4.5f;
        public const float thrustLunge = 6f;
        public const float thrustLength = 8f;
        public const float thrustWidth = 3f;

        public const float kusanagiFinisherForce = 800f;
        public const float kusanagiFinisherKillForce = 2000f;

        public const float thrustDuration = 0.7f;
        public const float sheatheDelay = 0.12f;
        public const float sheatheDuration = 0.45f;

        public const float kusanagiMoveSlow = 0.18f;

        public const float kusanagiReachBonus = 0.4f;

        public const float airCutDamageCoefficient = 0.9f;
        public const float airFlurryDamageCoefficient = 0.6f;
        public const float airCutKickDamageCoefficient = 1f;
        public const float airFallSpeed = 2f;
        public const float airHoldTime = 0.6f;

        /// <summary>
        /// Holds three entries, so the valid indices are 0 to 2; reading a fourth would throw
        /// IndexOutOfRangeException.
        /// </summary>
        public static readonly float[] airDurations = { 0.500f, 0.550f, 0.500f };

        public const float airFollowRange = 10f;
        public const float airFollowAngle = 25f;
        public const float airFollowStop = 2f;
        public const float airFollowMax = 5f;
        public const float airFollowPercentTime = 0.3f;

        public const float airDiveAimAngle = 35f;
        public const float diveDamageCoefficient = 3f;
        public const float diveRadius = 5f;
        public const float diveSpeed = 38f;
        public const float diveMaxDuration = 2.5f;

        public const float katonCooldown = 5f;

        public const float katonTapTime = 0.2f;
        public const float katonSealsDuration = 0.25f;
        public const float katonMoveSlow = 1f;

        public const float fireballDuration = 0.5f;
        public const float fireballDamageCoefficient = 5f;
        public const float fireballRadius = 6f;
        public const float fireballSpeed = 70f;
        public const float fireballLifetime = 1.5f;

        /// <summary>
        /// If ground fire deals one tick per interval, 3 s at 0.5 s gives 6 ticks, for 6 × 0.3 =
        /// 1.8 total damage coefficient.
        /// </summary>
        public const float groundFireDuration = 3f;
        public const float groundFireInterval = 0.5f;
        public const float groundFireDamageCoefficient = 0.3f;
        public const float groundFireRadius = 5f;
        public const float groundFireProcCoefficient = 0.2f;
        public const float groundFireReach = 3f;

        public const float greatFireballDuration = 0.7f;
        public const float greatFireballDamageCoefficient = 8f;
        public const float greatFireballPassDamageCoefficient = 3f;
        public const float greatFireballRadius = 12f;
        public const float greatFireballSpeed = 32f;
        public const float greatFireballDistance = 45f;
        public const float greatFireballScale = 4.5f;
        public const float greatFireballWidth = 6f;
        public const float greatFireballGroundRadius = 9f;

        public const float chidoriCooldown = 5f;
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

        public const float kirinCooldown = 10f;
        public const float kirinCastDuration = 0.45f;
        public const float kirinStrikeDelay = 0.6f;
        public const float kirinRange = 60f;
        public const float kirinDamageCoefficient = 10f;
        public const float kirinRadius = 9f;
        /// <summary>
        /// If the radius grows by kirinRadiusPerHeat for each point of heat from kirinRadius, it
        /// reaches the 15 cap at 60 heat: 9 + 60 × 0.1 = 15.
        /// </summary>
        public const float kirinRadiusPerHeat = 0.1f;
        public const float kirinMaxRadius = 15f;
        public const float kirinHeatPerBolt = 2f;
        public const int kirinMaxBolts = 24;
        /// <summary>
        /// These storm limits agree: the 2 s base plus kirinMaxBolts × kirinStormBoltTime (24 × 0.1
        /// = 2.4 s) equals kirinStormMaxDuration of 4.4 s. Changing one of them without the others
        /// breaks that match.
        /// </summary>
        public const float kirinStormBaseDuration = 2f;
        public const float kirinStormBoltTime = 0.1f;
        public const float kirinStormMaxDuration = 4.4f;
        public const float kirinStormBoltDamageCoefficient = 2f;
        public const float kirinStormBoltRadius = 3f;
        public const float kirinHeatedMultiplier = 1.5f;
        public const int kirinBondStormBolts = 6;
        public const float kirinBondStormDuration = 4f;
        public const float kirinAmaterasuHeat = 20f;

        /// <summary>
        /// Both arrays hold five entries. Any code that reads them with one shared index needs them
        /// to stay the same length, so add or remove entries in both together.
        /// </summary>
        public static readonly float[] kusanagiDurations = { 0.380f, 0.550f, 0.700f, 0.420f, 0.950f };
        public static readonly float[] kusanagiSteps = { 0.5f, 0.8f, 1.0f, 0.8f, 1.0f };

    }
}
