/*
 * A quick sidestep of about 9 units at right angles to the direction of the target. It prefers the
 * side facing the arena center, if there is an arena. The feet move in an ease-out over 0.25 s,
 * with afterimages every 0.05 s during the move. The authority returns to the main state at 0.4 s.
 */
using EntityStates;
using KizunaMod;
using RoR2;
using SasukeShippudenMod.Modules;
using SasukeShippudenMod.Survivors.SasukeShippuden.Components;
using UnityEngine;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Boss
{
    public class BossSidestep : BossState
    {
        private Vector3 from;
        private Vector3 to;
        private float nextBlur;
        private const float blurEvery = 0.05f;

        public override void OnEnter()
        {
            base.OnEnter();
            from = characterBody.footPosition;
            to = Aside();
            CharacterBody body = TargetBody;
            if (body) Face(body.footPosition);
            Play("DiveLand", 0.5f, 0.04f, "BufferEmpty");
            Util.PlaySound(SasukeSounds.chidoriDash, gameObject);
            if (isAuthority && characterMotor) characterMotor.Motor.ForceUnground(0.1f);
        }

        private Vector3 Aside()
        {
            CharacterBody body = TargetBody;
            // Flat direction toward the target. It falls back to Forward when there is no target
            // or the target is almost directly above or below.
            Vector3 off = body ? BossStrike.Flat(body.footPosition - from) : Forward;
            off = off.sqrMagnitude > 0.01f ? off.normalized : Forward;
            // Crossing up with the flat direction gives a horizontal perpendicular. It is flipped
            // if it points away from the arena center.
            Vector3 side = Vector3.Cross(Vector3.up, off);
            if (KizunaArena.current != null && Vector3.Dot(side, BossStrike.Flat(KizunaArena.current.center - from)) < 0f)
                side = -side;
            // Tries the preferred side first, then the other. A side is accepted only if there is
            // floor within 8 units below a point 4 units up and within 2.5 units of the starting
            // height. Otherwise the boss stays where it is.
            foreach (Vector3 pick in new Vector3[] { side, -side })
            {
                Vector3 at = from + pick * 9f;
                RaycastHit hit;
                if (Physics.Raycast(at + Vector3.up * 4f, Vector3.down, out hit,
                    8f, LayerIndex.world.mask, QueryTriggerInteraction.Ignore)
                    && Mathf.Abs(hit.point.y - from.y) < 2.5f)
                {
                    return hit.point;
                }
            }
            return from;
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            float fly = 0.25f;
            float t = Mathf.Clamp01(fixedAge / fly);
            // t * (2 - t) eases out: at t = 0.5 the boss has covered 75% of the distance.
            PlaceFeet(Vector3.Lerp(from, to, t * (2f - t)));
            // nextBlur starts at 0, so the first afterimage spawns on the first tick.
            if (t < 1f && fixedAge >= nextBlur)
            {
                nextBlur = fixedAge + blurEvery;
                Afterimage.Spawn(gameObject, new Color(0.45f, 0.75f, 1f),
                    new Color(0.05f, 0.1f, 0.2f, 0.35f), 0.3f);
            }
            if (isAuthority && fixedAge >= 0.4f) outer.SetNextStateToMain();
        }

        public override void OnExit()
        {
            Release(0.15f);
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.PrioritySkill;
        }
    }
}
