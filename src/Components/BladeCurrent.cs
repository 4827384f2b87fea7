using RoR2;
using SasukeShippudenMod.Survivors.SasukeShippuden.Nature;
using UnityEngine;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Components
{
    // Keeps the blade's element lit on the model: the lightning current, or the fire when the
    // body's blade nature is fire. It goes out once the last Keep has run out.
    public class BladeCurrent : MonoBehaviour
    {
        private GameObject body;
        private GameObject lit;
        private bool litFire;
        private float until;

        // Extends the time lit, never shortens it.
        public static void Keep(GameObject body, float seconds)
        {
            ModelLocator locator = body ? body.GetComponent<ModelLocator>() : null;
            BladeCurrent current = locator && locator.modelTransform ? locator.modelTransform.GetComponent<BladeCurrent>() : null;
            if (!current)
            {
                return;
            }

            current.body = body;
            current.until = Mathf.Max(current.until, Time.time + seconds);
        }

        private void Update()
        {
            bool on = Time.time < until;
            bool fire = on && BladeNature.IsFire(body);
            // Out of time, or the nature changed while lit: the lit element is replaced.
            if (lit && (!on || fire != litFire))
            {
                Destroy(lit);
                lit = null;
            }

            GameObject prefab = fire ? SasukeAssets.bladeFirePrefab : SasukeAssets.bladeCurrentPrefab;
            if (!on || lit || !prefab)
            {
                return;
            }

            ChildLocator locator = GetComponent<ChildLocator>();
            Transform anchor = locator ? locator.FindChild("BladeCenter") : null;
            lit = Instantiate(prefab, anchor ? anchor : transform);
            lit.transform.localPosition = Vector3.zero;
            lit.transform.localRotation = Quaternion.identity;
            litFire = fire;
        }
    }
}
