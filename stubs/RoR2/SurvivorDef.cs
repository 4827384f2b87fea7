// Stand-in for the game (RoR2)'s RoR2.SurvivorDef: a survivor of character select, not the real library.
using UnityEngine;

namespace RoR2
{
    public class SurvivorDef : ScriptableObject
    {
        public string cachedName;
        public GameObject bodyPrefab;
        public GameObject displayPrefab;
        public Color primaryColor;
        public string displayNameToken;
        public string descriptionToken;
        public string outroFlavorToken;
        public string mainEndingEscapeFailureFlavorToken;
        public float desiredSortPosition;
        public UnlockableDef unlockableDef;
    }
}
