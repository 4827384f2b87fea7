// Stand-in for the game (RoR2)'s ChildLocator: the members the mod calls, not the real library.
using UnityEngine;

/// <summary>
/// Finds a model's named children. The models here are placeholders without their bones, so a
/// name that no child under the model carries gets a blank child of that name, made on demand
/// at the model's origin.
/// </summary>
public partial class ChildLocator : MonoBehaviour
{
    public Transform FindChild(string childName)
    {
        if (string.IsNullOrEmpty(childName)) return null;
        Transform found = FindUnder(transform, childName);
        if (found) return found;
        GameObject child = new GameObject(childName);
        child.transform.SetParent(transform, false);
        return child.transform;
    }

    private static Transform FindUnder(Transform parent, string childName)
    {
        foreach (Transform child in parent)
        {
            if (child.name == childName) return child;
            Transform deeper = FindUnder(child, childName);
            if (deeper) return deeper;
        }
        return null;
    }
}
