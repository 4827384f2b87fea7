// Stand-in for the game (RoR2)'s RoR2.PlayerCharacterMasterController: the members the mod calls, not the real library.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace RoR2
{
    // Marks a master as a player's: the network user who drives it. Every enabled one is listed.
    public partial class PlayerCharacterMasterController : MonoBehaviour
    {
        private static readonly List<PlayerCharacterMasterController> instancesList = new List<PlayerCharacterMasterController>();

        public static ReadOnlyCollection<PlayerCharacterMasterController> instances { get; } = new ReadOnlyCollection<PlayerCharacterMasterController>(instancesList);

        internal NetworkUser networkUser;

        public CharacterMaster master => GetComponent<CharacterMaster>();

        private void OnEnable()
        {
            if (!instancesList.Contains(this)) instancesList.Add(this);
        }

        private void OnDisable()
        {
            instancesList.Remove(this);
        }
    }
}
