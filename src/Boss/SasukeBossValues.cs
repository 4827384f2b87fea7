/*
 * Holds the tuning numbers for the boss as public constants under short section comments, with no
 * state or logic of its own. Scalars are const, so their values are copied into call sites at
 * compile time, and other assemblies that read them must be rebuilt to see a change. The per-hit
 * tables are static readonly arrays: the array references are fixed, but their elements remain
 * writable, and a write is seen by every reader. Counts are int; every other scalar is float.
 */
namespace SasukeShippudenMod.Survivors.SasukeShippuden.Boss
{
    public static class SasukeBossValues
    {
        //stand
        public const float scale = 2.5f;
        /// <summary>
        /// levelHealth is 30% of maxHealth (780 / 2600) and levelDamage is 20% of damage (3.2 /
        /// 16); nothing in this class combines them.
        /// </summary>
        public const float maxHealth = 2600f;
        public const float levelHealth = 780f;
        public const float armor = 20f;
        public const float damage = 16f;
        public const float levelDamage = 3.2f;
        public const float moveSpeed = 13f;
        public const float phaseTwoHealth = 1.1f;
        /// <summary>
        /// The only negative value in the class.
        /// </summary>
        public const float sealArmor = -5f;
        public const float sealDamage = 0.2f;
        public const float flySpeed = 14f;
        public const float mass = 3000f;
        /// <summary>
        /// Each min stays below its max (8 &lt; 11, 7 &lt; 10); leapMinTime and leapMaxTime, and
        /// curseGapMin and curseGapMax, follow the same order.
        /// </summary>
        public const float gapMin1 = 8f;
        public const float gapMax1 = 11f;
        public const float gapMin2 = 7f;
        public const float gapMax2 = 10f;
        public const float damageMemory = 10f;
        public const float targetHold = 4f;
        public const float targetSwitchShare = 0.6f;
        public const float basicReach = 9f;
        public const float basicRest1 = 1.6f;
        public const float basicRest2 = 1.4f;
        public const float patternRest = 1.5f;
        public const float levelHeight = 6f;
        public const float leapDistance = 30f;
        public const float stuckTime = 3f;
        public const float chaseDelay = 1.2f;
        public const float leapCooldown = 4f;
        public const float airSettle = 3f;
        /// <summary>
        /// The two thresholds descend, 0.66 then 0.33, splitting the 0 to 1 range into rough
        /// thirds; kirinFirst and kirinSecond also descend, 0.6 then 0.15.
        /// </summary>
        public const float nagashiBelow = 0.66f;
        public const float daijaBelow = 0.33f;
        public const float kirinFirst = 0.6f;
        public const float kirinSecond = 0.15f;
        /// <summary>
        /// The four combo tables hold three entries each, and every hit value stays below the
        /// duration at the same index: 0.25 &lt; 0.75, 0.38 &lt; 0.9 and 0.38 &lt; 0.95.
        /// </summary>
        public static readonly float[] comboDurations = { 0.75f, 0.9f, 0.95f };
        public static readonly float[] comboHits = { 0.25f, 0.38f, 0.38f };
        /// <summary>
        /// Integer literals convert implicitly to float in a float[] initializer.
        /// </summary>
        public static readonly float[] comboLunge = { 3, 4, 5 };
        public static readonly float[] comboDamages = { 1.5f, 1.5f, 1.5f };
        /// <summary>
        /// Ring values rise 0, 8, 16 and 26, so the gaps are 8, 8 and 10 rather than even.
        /// </summary>
        public static readonly float[] nagashiRings = { 0f, 8f, 16f, 26f };
        public static readonly float[] strikeDurations = { 0.95f, 1.0f };
        /// <summary>
        /// Jagged table: the first entry lists two hit values (0.30, 0.41) and the second only one
        /// (0.32), while durations and damages hold one value per entry, so strikeHits[1][1] does
        /// not exist. Each hit stays below its duration.
        /// </summary>
        public static readonly float[][] strikeHits = { new[] { 0.30f, 0.41f }, new[] { 0.32f } };
        public static readonly float[] strikeDamages = { 1.2f, 2.5f };
        /// <summary>
        /// Two increasing values, both between 0 and 1.
        /// </summary>
        public static readonly float[] wingSpots = { 0.45f, 0.85f };

        //entrance
        public const float entranceHeight = 50f;
        public const float entranceFall = 0.8f;
        public const float entranceRadius = 8f;
        public const float entranceDamage = 1.5f;
        public const float entranceForce = 2500f;
        public const float entranceGuard = 1.4f;
        public const float entranceStorm = 1.1f;
        public const float entranceStormRadius = 9f;

        //close line
        public const float comboWindup = 0.65f;
        public const float comboTurn = 30f;
        public const float comboRadius = 7f;
        public const float comboHalfAngle = 75f;
        public const float comboForce = 600f;

        public const float bladeWindup = 0.75f;
        public const float bladeLunge = 6f;
        public const float bladeLungeTime = 0.2f;
        public const float bladeLength = 14f;
        public const float bladeWidth = 4.5f;
        public const float bladeDamage = 3f;
        public const float bladeForce = 3200f;
        public const float bladeLift = 600f;
        public const float bladeRecover = 0.9f;

        public const float leapMinTime = 0.9f;
        public const float leapMaxTime = 2.6f;
        public const float leapSpeed = 32f;
        public const float leapRecover = 1.1f;
        public const float slashDamage = 4f;
        public const float slashRadius = 7f;
        public const float slashForce = 1800f;

        //clouds
        public const int maxClouds = 8;
        /// <summary>
        /// Cloud health keeps the same 30% level ratio as the boss itself: 36 / 120 matches 780 /
        /// 2600.
        /// </summary>
        public const float cloudHealth = 120f;
        public const float cloudLevelHealth = 36f;
        public const float cloudHeight = 34f;
        public const float cloudSpread = 22f;
        public const float cloudSize = 4.5f;
        public const float cloudRadius = 4f;
        public const float cloudHeart = 3f;

        //burst of seals
        public const float gokakyuCooldown = 15f;
        public const float gokakyuSeals = 0.6f;
        public const float gokakyuBreath = 1.3f;
        public const float gokakyuDamage = 6f;
        public const float gokakyuRelease = 0.3f;
        public const float gokakyuSize = 4.5f;

        public const float gokakyuRollSpeed = 15f;
        public const float gokakyuRange = 70f;
        public const float gokakyuPassDamage = 3f;
        public const float gokakyuPassWidth = 5f;
        public const float gokakyuRadius = 10f;
        public const float gokakyuBurnTime = 5f;
        public const float gokakyuBurnPerSecond = 1f;

        //fire balls
        public const float katonCooldown = 14f;
        public const float katonMinDistance = 10f;
        public const int katonBalls = 3;
        public const float katonGap = 0.9f;
        public const float katonRelease = 0.35f;
        public const float katonFlight = 1f;
        public const float katonSize = 1.8f;
        public const float katonRadius = 6f;
        public const float katonDamage = 3.5f;
        public const float katonBurnTime = 3f;
        public const float katonRest = 0.8f;

        public const float hosenkaCooldown = 12f;
        public const int hosenkaBalls = 6;
        public const int hosenkaPerPlayer = 1;
        public const float hosenkaWarning = 1.3f;
        public const float hosenkaRadius = 5f;
        public const float hosenkaDamage = 2f;
        public const float hosenkaSpread = 14f;
        public const float hosenkaDuration = 0.9f;
        public const float hosenkaRelease = 0.35f;
        public const int hosenkaSteel = 2;

        public const float shurikenDelay = 0.7f;
        public const float shurikenFlight = 0.45f;
        public const float shurikenRange = 40f;
        public const float shurikenDamage = 1.5f;
        public const float shurikenWidth = 1.4f;

        public const float nagashiCooldown = 25f;
        public const int nagashiPulses = 3;
        public const float nagashiWarning = 1.2f;
        public const float nagashiGap = 1.4f;
        public const float nagashiDamage = 3f;
        public const float nagashiHop = 6f;
        public const float nagashiPlunge = 0.7f;

        /// <summary>
        /// riverReach equals gokakyuRange at 70 but is its own constant, so tuning one leaves the
        /// other unchanged.
        /// </summary>
        public const float riverDamage = 1.5f;
        public const float riverTick = 0.5f;
        public const float riverReach = 70f;

        public const float chargeCooldown = 18f;
        public const int charges = 2;
        public const float chargeWarning = 0.8f;
        public const float chargeSpeed = 80f;
        public const float chargeRecover = 1.6f;
        public const float chargeMaxRun = 50f;
        public const float chargeWidth = 4f;
        public const float chargeDamage = 4f;
        public const float chargeBurstDamage = 3f;
        public const float chargeBurstRadius = 6f;

        public const float daijaCooldown = 35f;
        public const float daijaWarning = 1.2f;
        public const float daijaLength = 45f;
        public const float daijaWidth = 6f;
        public const float daijaDamage = 5f;
        public const float daijaForce = 2600f;
        /// <summary>
        /// Equal to daijaWidth at 6, but declared separately.
        /// </summary>
        public const float daijaSweepWidth = 6f;
        public const float daijaSweepDamage = 4f;
        public const float daijaLap = 300f;
        public const float daijaSnakeLength = 85f;
        public const float daijaGirth = 1.4f;
        public const float daijaClimb = 2.6f;
        public const float daijaHiss = 1f;
        public const float daijaSweep = 2.2f;
        public const float daijaBite = 0.45f;
        public const float daijaExit = 1.8f;
        public const float daijaCall = 1.1f;

        public const float awakenSpread = 1.4f;
        public const float awakenBurst = 1.2f;
        public const float awakenRadius = 12f;
        public const float awakenDamage = 3f;
        public const float sweepLift = 12f;
        public const float sweepPast = 12f;
        public const float sweepBrake = 0.75f;
        public const float awakenDescend = 1.6f;
        public const float sweepRiverOut = 60f;

        //short steps
        public const float stepHurtShare = 0.04f;
        public const float stepHurtTime = 1.5f;
        public const float stepNear = 14f;
        public const float stepDistance = 9f;
        public const float stepTime = 0.25f;
        public const float stepCooldown = 6f;

        //air stand
        public const float hoverHeight = 1.5f;
        public const float standOff = 6.5f;
        public const float hoverOrbit = 10f;
        public const float skyHeight = 12f;
        public const float skyRise = 0.6f;
        public const float skyDescend = 0.8f;
        public const float clawReach = 9f;
        public const float clawDamage = 1.3f;
        public const int clawSwipes = 3;
        public const float clawWindup = 0.55f;
        public const float clawDuration = 1.1f;
        public const float clawRecover = 0.7f;

        public const float phoenixInterval = 5f;
        public const float phoenixRange = 16f;
        public const int phoenixBalls = 3;
        public const float phoenixDamage = 2f;
        public const float phoenixRadius = 3.5f;
        public const float phoenixFlight = 1.0f;
        public const float phoenixSpread = 6f;

        public const float fastFlight = 12f;
        public const float slowFlight = 7f;
        public const float strikeWindup = 0.55f;
        public const float strikeRadius = 9f;
        /// <summary>
        /// The same 75 as comboHalfAngle, and strikeForce matches gustForce at 2400; each is
        /// declared on its own.
        /// </summary>
        public const float strikeHalfAngle = 75f;
        public const float strikeForce = 2400f;
        public const float strikeRecover = 0.7f;

        public const float gustCooldown = 16f;
        public const float gustTrigger = 10f;
        public const float gustWarning = 0.9f;
        public const float gustRadius = 13f;
        public const float gustDamage = 1.5f;
        public const float gustForce = 2400f;
        public const float gustLift = 800f;
        public const float gustDart = 14f;
        public const float gustDartUp = 3f;
        public const float gustDartTime = 0.35f;
        public const float gustRest = 1.2f;

        public const float diveCooldown = 14f;
        public const int dives = 2;
        public const float diveWarning = 1.5f;
        public const float diveLock = 0.6f;
        public const float diveRadius = 8f;
        public const float diveDamage = 5f;
        public const float diveForce = 2000f;
        public const float diveHeight = 16f;
        public const float diveFall = 0.3f;
        public const float diveRecover = 0.7f;
        public const float diveRest = 2.4f;
        public const float chargedTime = 4f;
        public const float chargedRadius = 6f;
        public const float chargedDamage = 1f;

        public const float spearCooldown = 16f;
        public const int spears = 3;
        public const int spearsPerPlayer = 1;
        public const float spearWarning = 1.2f;
        public const float spearLock = 0.45f;
        public const float spearRest = 1f;
        public const float spearDamage = 4.5f;
        public const float spearWidth = 1.6f;
        public const float branchDamage = 2f;
        public const float branchLength = 7f;

        public const float skyFireCooldown = 15f;
        public const int skyFires = 3;
        public const float skyFireWarning = 1.3f;
        public const float skyFireEach = 0.75f;
        public const float skyFireRadius = 7f;
        public const float skyFireDamage = 4f;
        public const float skyFireRest = 1f;
        public const float burnTime = 4f;
        public const float burnDamagePerSecond = 1f;

        public const float grabCooldown = 20f;
        public const float grabWarning = 1.2f;
        public const float grabSpeed = 38f;
        public const float grabMissRest = 1.8f;
        public const float grabRest = 0.8f;
        public const float grabRadius = 3.5f;
        public const float grabDamage = 3f;
        public const float grabLift = 25f;
        public const float grabSlamDamage = 2f;
        public const float grabReach = 50f;
        public const float grabLow = 2f;
        public const float grabThrow = 22f;
        public const float grabCarry = 0.6f;

        public const float riverCooldown = 22f;
        public const int riverPulses = 3;
        public const float riverWarning = 1.2f;
        public const float riverGap = 1.7f;
        public const float riverPulseRadius = 45f;
        public const float riverPulseDamage = 2f;
        public const float riverLow = 0.6f;
        public const float riverDescend = 0.9f;

        /// <summary>
        /// The per-cloud radius and damage values stand apart from the base kirinRadius and
        /// kirinDamage; nothing in this class caps them by maxClouds or adds them together.
        /// </summary>
        public const float kirinGather = 6f;
        public const int kirinBolts = 6;
        public const float kirinBoltWarning = 1f;
        public const float kirinBoltRadius = 4f;
        public const float kirinBoltDamage = 1.5f;
        public const float kirinRadius = 10f;
        public const float kirinRadiusPerCloud = 2.5f;
        public const float kirinDamage = 4f;
        public const float kirinDamagePerCloud = 0.5f;
        public const float kirinHeight = 30f;
        public const float kirinRise = 1.4f;
        public const float kirinDive = 0.9f;
        public const float kirinDrop = 0.8f;
        public const float kirinRest = 3f;
        public const float kirinStormSize = 15f;

        public const float curseFill = 45f;
        public const float curseOnBlow = 0.06f;
        public const float curseBlowGap = 0.6f;
        public const float curseWindupShare = 0.04f;
        public const float curseRise = 0.8f;
        public const float curseTime = 8f;
        public const float curseGapMin = 0.5f;
        public const float curseGapMax = 1f;
        public const float sealBurnTime = 3f;
        public const float downTaken = 0.5f;
        public const float wingBonus = 0.5f;
        public const float wingShare = 0.06f;
        public const float wingRadius = 0.3f;
        public const float crashFall = 0.7f;
        public const float crashTime = 4f;
        public const float crashRise = 0.8f;
        public const float windowPace = 2.5f;

        //final curse
        public const float deathDown = 1f;
        public const float deathEnd = 0.8f;
        public const float deathKneel = 1.6f;
        public const float deathLeave = 0.5f;
    }
}
