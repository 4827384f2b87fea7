using UnityEngine;

namespace SasukeShippudenMod.Modules.Characters
{
    /// <summary>
    /// What the body prefab is built from: its names, looks and base stats.
    /// </summary>
    public class BodyInfo
    {
        public string bodyName;
        public string bodyNameToken;
        public string subtitleNameToken;

        public Texture characterPortrait;
        public Color bodyColor;
        // Place in character select; higher comes later.
        public float sortPosition;

        public GameObject crosshair;
        // Null means no drop pod.
        public GameObject podPrefab;

        // Base stats at level 1.
        public float maxHealth;
        public float healthRegen;
        public float armor;
        public float damage;
        public float moveSpeed;
        public int jumpCount;
    }
}
