/*
 * Holds the boss still for duration seconds, optionally playing a pose, then the authority returns
 * to the main state. Duration and pose are synced so other peers play the same pose.
 */
using EntityStates;
using SasukeShippudenMod.Survivors.SasukeShippuden.Components;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Boss
{
    public class BossRest : BossState
    {
        public float duration = 1f;
        /// <summary>
        /// An empty pose means no animation is played and no Release runs on exit.
        /// </summary>
        public string pose = "";

        public override void OnEnter()
        {
            base.OnEnter();
            if (!string.IsNullOrEmpty(pose))
                Play(pose, duration, 0.12f, "BufferEmpty");
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            Hold();
            if (isAuthority && fixedAge >= duration) outer.SetNextStateToMain();
        }

        public override void OnExit()
        {
            if (!string.IsNullOrEmpty(pose)) Release(0.25f);
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.PrioritySkill;
        }

        public override void OnSerialize(UnityEngine.Networking.NetworkWriter writer)
        {
            base.OnSerialize(writer);
            writer.Write(duration);
            // Null is written as an empty string, so the reader always gets a string and an empty
            // pose keeps its meaning.
            writer.Write(pose ?? "");
        }

        public override void OnDeserialize(UnityEngine.Networking.NetworkReader reader)
        {
            base.OnDeserialize(reader);
            duration = reader.ReadSingle();
            pose = reader.ReadString();
        }
    }
}
