// Stand-in for the game (RoR2)'s RoR2.ItemDef: the members the mod calls, not the real library.
using RoR2.ExpansionManagement;
using UnityEngine;

namespace RoR2
{
    // An item kind; ItemCatalog gives it its index when the content is loaded.
    public partial class ItemDef : ScriptableObject
    {
        public string nameToken;
        public string pickupToken;
        public string descriptionToken;
        public string loreToken;
        public Sprite pickupIconSprite;
        public GameObject pickupModelPrefab;
        public ItemTag[] tags = new ItemTag[0];
        public bool canRemove = true;
        public bool hidden;
        public ExpansionDef requiredExpansion;
    }
}
