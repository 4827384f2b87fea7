/*
 * Runs Phoenix Flower. OnEnter scales the duration by attack speed and plays the animation, sound
 * and voice line. On the authority it does a single search that keeps one hurtbox per enemy body
 * within 40 m and 30° of the aim, ordered by angle. FixedUpdate releases the six throws on
 * schedule, and can release several in one step. Each Throw fires one homing projectile on the
 * authority only. Target lists and projectiles exist only on the authority; other clients play
 * just the opening mouth fire. The state returns to main after all six throws and the full
 * duration have passed.
 */
using System.Collections.Generic;
using System.Linq;
using EntityStates;
using RoR2;
using RoR2.Projectile;
using UnityEngine;
using UnityEngine.Networking;
using SasukeShippudenMod.Forms;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.CursedSeal
{
    // Phoenix Flower: six fire shuriken that seek out enemies.
    public class SealPhoenix : BaseSkillState, IFormState
    {
        private float duration;
        private int thrown;
        /// <summary>
        /// Filled only on the authority. Throw returns before reading it anywhere else.
        /// </summary>
        private readonly List<HurtBox> targets = new List<HurtBox>();

        private const float searchAngle = 30f;

        public override void OnEnter()
        {
            base.OnEnter();

            // Attack speed 2 halves this: 0.5 / 2 = 0.25 s.
            duration = CursedSealStaticValues.phoenixDuration / attackSpeedStat;
            PlayAnimation("Gesture, Override", isGrounded ? "SealPhoenix" : "SealAirPhoenix", "ThrowBomb.playbackRate", duration * 1.6f, 0f);
            Util.PlaySound(CursedSealSounds.phoenixThrow, gameObject);
            Modules.StormVoice.Say(gameObject, SasukeVoiceLines.FormThrow, 0.6f);
            StartAimMode(duration + 0.5f);

            if (isAuthority)
            {
                FindTargets();
            }
        }

        private void FindTargets()
        {
            Ray aimRay = GetAimRay();
            BullseyeSearch search = new BullseyeSearch
            {
                teamMaskFilter = TeamMask.GetEnemyTeams(GetTeam()),
                filterByLoS = true,
                searchOrigin = aimRay.origin,
                searchDirection = aimRay.direction,
                sortMode = BullseyeSearch.SortMode.Angle,
                maxDistanceFilter = CursedSealStaticValues.phoenixRange,
                maxAngleFilter = searchAngle
            };
            search.RefreshCandidates();
            // Removes the caster's own body from the results.
            search.FilterOutGameObject(gameObject);

            // The search returns hurtboxes sorted by angle. GroupBy keeps the order in which
            // bodies first appear, so each body is listed once, by the hurtbox nearest the aim,
            // and the targets stay in angle order.
            foreach (HurtBox hurtBox in search.GetResults()
                                              .Where(h => h && h.healthComponent)
                                              .GroupBy(h => h.healthComponent)
                                              .Select(g => g.First()))
            {
                targets.Add(hurtBox);
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            // six shuriken, the first a fifth of the way in, the rest spread over the next fifth
            float firstAt = duration * CursedSealStaticValues.phoenixFireShare;
            // Max(1, ...) avoids dividing by zero when there is only one shuriken. With a 0.5 s
            // duration, the interval is 0.1 / 5 = 0.02 s.
            float interval = duration * CursedSealStaticValues.phoenixSpread / Mathf.Max(1, CursedSealStaticValues.phoenixShuriken - 1);

            // A loop is used because at high attack speed several throws can fall due in one fixed
            // step. At attack speed 4 the interval is 0.005 s, so a whole step's worth of throws
            // goes out at once.
            while (thrown < CursedSealStaticValues.phoenixShuriken
                   && fixedAge >= firstAt + thrown * interval)
            {
                Throw(thrown++);
            }

            // Throws end 40% of the way through, so the full duration is normally the last thing
            // to pass. The thrown check still makes sure no shuriken is skipped.
            if (isAuthority && fixedAge >= duration && thrown >= CursedSealStaticValues.phoenixShuriken)
            {
                outer.SetNextStateToMain();
            }
        }

        private void Throw(int index)
        {
            // The mouth fire plays on every client. That is why it comes before the authority
            // check below.
            if (index == 0)
            {
                Util.PlaySound(SasukeSounds.fireBreath, gameObject);
                if (SasukeAssets.mouthFireEffect)
                {
                    EffectManager.SimpleMuzzleFlash(SasukeAssets.mouthFireEffect, gameObject, "MouthPoint", false);
                }
            }

            if (!isAuthority || !CursedSealContent.shurikenProjectile)
            {
                return;
            }

            Ray aimRay = GetAimRay();
            Transform mouthPoint = FindModelChild("MouthPoint");
            Vector3 position = mouthPoint ? mouthPoint.position : aimRay.origin;

            // Targets are reused in turn. With two targets, shuriken 0, 2 and 4 go to the first
            // and 1, 3 and 5 to the second. With no targets, every shuriken follows the aim ray.
            HurtBox target = targets.Count > 0 ? targets[index % targets.Count] : null;
            // A target that died after the search is dropped, and that shuriken follows the aim
            // ray instead.
            if (target && !target.healthComponent.alive)
            {
                target = null;
            }

            Vector3 aim = target ? (target.transform.position - position).normalized : aimRay.direction;

            // a little fan around the chosen aim
            Vector3 direction = Quaternion.AngleAxis((index - (CursedSealStaticValues.phoenixShuriken - 1) / 2f) * 9f, Vector3.up) * aim;

            FireProjectileInfo info = new FireProjectileInfo
            {
                projectilePrefab = CursedSealContent.shurikenProjectile,
                position = position,
                rotation = Util.QuaternionSafeLookRotation(direction),
                owner = gameObject,
                target = target ? target.gameObject : null,
                damage = CursedSealStaticValues.phoenixDamageCoefficient * damageStat,
                force = 300f,
                crit = RollCrit()
            };

            ProjectileManager.instance.FireProjectile(info);
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            // Until the sixth throw, only interrupts of Skill priority or higher can end the
            // state. After that, anything can.
            return thrown >= CursedSealStaticValues.phoenixShuriken ? InterruptPriority.Any : InterruptPriority.Skill;
        }
    }
}
