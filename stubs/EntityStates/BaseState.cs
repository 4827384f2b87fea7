// Stand-in for the game's EntityStates's EntityStates.BaseState: the members the mod calls, not the real library.
using System.Collections.Generic;
using RoR2;
using UnityEngine;

namespace EntityStates
{
    /// <summary>
    /// A body's state: OnEnter takes the body's damage, attack speed and move speed, and the
    /// helpers read the aim, team and model.
    /// </summary>
    public partial class BaseState : EntityState
    {
        public float attackSpeedStat = 1f;
        public float damageStat;
        public float moveSpeedStat;

        public bool isGrounded => characterMotor && characterMotor.isGrounded;

        public override void OnEnter()
        {
            base.OnEnter();
            CharacterBody body = characterBody;
            if (body)
            {
                attackSpeedStat = body.attackSpeed;
                damageStat = body.damage;
                moveSpeedStat = body.moveSpeed;
            }
        }

        // Along the input bank's aim from the body's aim origin, else the object's facing.
        public Ray GetAimRay()
        {
            InputBankTest bank = inputBank;
            if (bank) return new Ray(bank.aimOrigin, bank.aimDirection);
            return new Ray(transform.position, transform.forward);
        }

        public TeamIndex GetTeam() => TeamComponent.GetObjectTeam(gameObject);

        public bool RollCrit()
        {
            CharacterBody body = characterBody;
            return body && body.RollCrit();
        }

        public Transform FindModelChild(string childName)
        {
            ChildLocator locator = GetModelChildLocator();
            return locator ? locator.FindChild(childName) : null;
        }

        public HitBoxGroup FindHitBoxGroup(string groupName)
        {
            Transform model = GetModelTransform();
            if (!model) return null;
            foreach (HitBoxGroup group in model.GetComponents<HitBoxGroup>())
            {
                if (group.groupName == groupName) return group;
            }
            return null;
        }

        // Turns the body to the aim: at once when snapping, else through the direction's turn.
        public void StartAimMode(float duration = 2f, bool snap = false, Ray? ray = null)
        {
            CharacterDirection direction = characterDirection;
            Vector3 aim = (ray ?? GetAimRay()).direction;
            if (!direction || aim == Vector3.zero) return;
            if (snap) direction.forward = aim;
            else direction.moveVector = aim;
        }
    }
}
