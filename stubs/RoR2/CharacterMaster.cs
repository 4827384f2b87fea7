// Stand-in for the game (RoR2)'s RoR2.CharacterMaster: the members the mod calls, not the real library.
using UnityEngine;
using UnityEngine.Networking;

namespace RoR2
{
    /// <summary>
    /// The mind behind a body: its body prefab, team, money and inventory (on the master's object).
    /// SpawnBody puts a new body of bodyPrefab in the world, on the master's team and linked to it,
    /// with the master's loadout when it has one (a player's).
    /// </summary>
    public partial class CharacterMaster : NetworkBehaviour
    {
        public GameObject bodyPrefab;
        public TeamIndex teamIndex = TeamIndex.Neutral;
        internal Loadout loadout;
        public uint money;

        private GameObject bodyInstanceObject;

        public Inventory inventory => GetComponent<Inventory>();
        public MinionOwnership minionOwnership => GetComponent<MinionOwnership>();
        public PlayerCharacterMasterController playerCharacterMasterController => GetComponent<PlayerCharacterMasterController>();

        internal GameObject GetBodyObject() => bodyInstanceObject ? bodyInstanceObject : null;

        public CharacterBody GetBody()
        {
            CharacterBody body = bodyInstanceObject ? bodyInstanceObject.GetComponent<CharacterBody>() : null;
            return body ? body : null;
        }

        internal CharacterBody SpawnBody(Vector3 position, Quaternion rotation)
        {
            if (!bodyPrefab) return null;
            bodyInstanceObject = Object.Instantiate(bodyPrefab, position, rotation);
            CharacterBody body = bodyInstanceObject.GetComponent<CharacterBody>();
            if (body) body.master = this;
            if (body && loadout != null) body.SetLoadoutServer(loadout);
            TeamComponent team = bodyInstanceObject.GetComponent<TeamComponent>();
            if (team) team.teamIndex = teamIndex;
            return body;
        }

        // Kills the body and removes the master.
        public void TrueKill()
        {
            CharacterBody body = GetBody();
            if (body && body.healthComponent) body.healthComponent.Suicide();
            Object.Destroy(gameObject);
        }
    }
}
