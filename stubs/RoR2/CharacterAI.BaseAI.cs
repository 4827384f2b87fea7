// Stand-in for the game (RoR2)'s RoR2.CharacterAI.BaseAI: the members the mod calls, not the real library.
using UnityEngine;

namespace RoR2.CharacterAI
{
    /// <summary>
    /// A monster's AI, on its master; it drives the master's body through the body's input bank.
    /// Each fixed step it keeps its enemy (currentEnemy: the nearest living enemy body, looked for
    /// again when the enemy is gone or dead or enemyAttention has run out), then every 0.2 s
    /// (or the chosen driver's driverUpdateTimerOverride) takes the first AISkillDriver on the
    /// master whose conditions hold. The chosen driver aims the body at its target (turning at
    /// aimVectorMaxSpeed degrees a second), moves it (straight at the target, or not at all) and
    /// presses its skill's button as its press type says. With no enemy, no driver is chosen and
    /// the body stands still.
    /// </summary>
    public partial class BaseAI : MonoBehaviour
    {
        // The time between two choices of driver, unless the chosen one overrides it.
        const float driverUpdateInterval = 0.2f;
        // The aim is confirmed within this angle of the target, in degrees.
        const float aimConfirmAngle = 10f;

        public float aimVectorDampTime;
        public float aimVectorMaxSpeed;
        public Target currentEnemy;
        public float enemyAttention;
        public float enemyAttentionDuration = 5f;
        public bool fullVision;
        public bool neverRetaliateFriendlies;

        private AISkillDriver driver;
        private float driverTimer;
        private bool tapDown;

        // As in the game, each AI gets its own target holder when it wakes.
        private void Awake()
        {
            currentEnemy = new Target();
        }

        private void FixedUpdate()
        {
            CharacterMaster master = GetComponent<CharacterMaster>();
            CharacterBody body = master ? master.GetBody() : null;
            if (!body || !body.healthComponent || !body.healthComponent.alive || !body.inputBank) return;

            CharacterBody enemy = KeepEnemy(body);
            driverTimer -= Time.fixedDeltaTime;
            if (driverTimer <= 0f || !enemy)
            {
                driver = enemy ? Choose(body, enemy) : null;
                driverTimer = driver && driver.driverUpdateTimerOverride >= 0f ? driver.driverUpdateTimerOverride : driverUpdateInterval;
            }
            Drive(body, enemy);
        }

        // The current enemy while it lives and holds the AI's attention, else the nearest living enemy.
        private CharacterBody KeepEnemy(CharacterBody body)
        {
            enemyAttention -= Time.fixedDeltaTime;
            CharacterBody enemy = currentEnemy.gameObject ? currentEnemy.gameObject.GetComponent<CharacterBody>() : null;
            if (enemy && enemy.healthComponent && enemy.healthComponent.alive && enemyAttention > 0f) return enemy;

            enemy = null;
            float nearest = float.PositiveInfinity;
            TeamIndex team = body.teamComponent ? body.teamComponent.teamIndex : TeamIndex.None;
            foreach (CharacterBody other in CharacterBody.readOnlyInstancesList)
            {
                if (other == body || !other.healthComponent || !other.healthComponent.alive) continue;
                if (!TeamManager.IsTeamEnemy(team, other.teamComponent ? other.teamComponent.teamIndex : TeamIndex.None)) continue;
                float distance = (other.corePosition - body.corePosition).sqrMagnitude;
                if (distance < nearest)
                {
                    nearest = distance;
                    enemy = other;
                }
            }
            currentEnemy.gameObject = enemy ? enemy.gameObject : null;
            currentEnemy.bestHurtBox = enemy ? enemy.mainHurtBox : null;
            enemyAttention = enemyAttentionDuration;
            return enemy;
        }

        // The first driver, in the order they sit on the master, whose selection conditions hold.
        private AISkillDriver Choose(CharacterBody body, CharacterBody enemy)
        {
            float distance = (enemy.corePosition - body.corePosition).magnitude;
            bool grounded = body.characterMotor && body.characterMotor.isGrounded;
            foreach (AISkillDriver candidate in GetComponents<AISkillDriver>())
            {
                if (!candidate.enabled) continue;
                GenericSkill skill = Skill(body, candidate.skillSlot);
                if (candidate.requireSkillReady && (!skill || !skill.IsReady())) continue;
                if (distance < candidate.minDistance || distance > candidate.maxDistance) continue;
                if (candidate.selectionRequiresTargetLoS && !InSight(body, enemy)) continue;
                if (candidate.selectionRequiresOnGround && !grounded) continue;
                if (candidate.maxTimesSelected >= 0 && candidate.timesSelected >= candidate.maxTimesSelected) continue;
                if (candidate != driver) candidate.timesSelected++;
                return candidate;
            }
            return null;
        }

        // Aims, moves and presses as the chosen driver says.
        private void Drive(CharacterBody body, CharacterBody enemy)
        {
            InputBankTest input = body.inputBank;
            if (!driver || !enemy)
            {
                input.moveVector = Vector3.zero;
                return;
            }

            Vector3 wanted = enemy.corePosition - body.aimOrigin;
            if (wanted.sqrMagnitude > 0.0001f)
            {
                input.aimDirection = aimVectorMaxSpeed > 0f
                    ? Vector3.RotateTowards(input.aimDirection, wanted.normalized, aimVectorMaxSpeed * Mathf.Deg2Rad * Time.fixedDeltaTime, 0f)
                    : wanted;
            }

            Vector3 toward = enemy.footPosition - body.footPosition;
            toward.y = 0f;
            input.moveVector = driver.movementType == AISkillDriver.MovementType.ChaseMoveTarget ? toward.normalized * driver.moveInputScale : Vector3.zero;

            if (driver.skillSlot == SkillSlot.None) return;
            if (driver.activationRequiresTargetLoS && !InSight(body, enemy)) return;
            if (driver.activationRequiresAimConfirmation && Vector3.Angle(input.aimDirection, wanted) > aimConfirmAngle) return;
            // Hold keeps the button down; TapContinuous presses it every other step.
            tapDown = driver.buttonPressType != AISkillDriver.ButtonPressType.TapContinuous || !tapDown;
            if (tapDown) input.Hold("skill" + ((int)driver.skillSlot + 1), 0f);
        }

        private static GenericSkill Skill(CharacterBody body, SkillSlot slot)
        {
            SkillLocator skills = body.skillLocator;
            if (!skills) return null;
            switch (slot)
            {
                case SkillSlot.Primary: return skills.primary;
                case SkillSlot.Secondary: return skills.secondary;
                case SkillSlot.Utility: return skills.utility;
                case SkillSlot.Special: return skills.special;
                default: return null;
            }
        }

        // Nothing of the world's geometry stands between the body's aim origin and the enemy.
        private static bool InSight(CharacterBody body, CharacterBody enemy)
        {
            Vector3 to = enemy.corePosition - body.aimOrigin;
            return !Physics.Raycast(body.aimOrigin, to, to.magnitude, LayerIndex.world.mask, QueryTriggerInteraction.Ignore);
        }

        public partial class Target
        {
            public HurtBox bestHurtBox { get; set; }
            public GameObject gameObject { get; set; }
        }
    }
}
