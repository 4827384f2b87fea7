// Stand-in for the KizunaMod framework's KizunaCombo: a running combo's table of values, not the real framework.
// damage the tests read too, to pick out the final blast's hits.
using System.Collections.Generic;

namespace KizunaMod
{
    /// <summary>
    /// The running combo's values by name: times in seconds from the part's start, distances,
    /// counts and damage coefficients. Whoever begins the combo fills it. A name not in the table
    /// reads as 0.
    /// </summary>
    public partial class KizunaCombo
    {
        private readonly Dictionary<string, float> values = new Dictionary<string, float>();
        /// <summary>The final blast's radius.</summary>
        public float radius;
        /// <summary>The whole combo's length; each part ends when it is up.</summary>
        public float duration;
        /// <summary>The final blast's damage coefficient.</summary>
        public float damage;

        public float this[string key]
        {
            get { return values.TryGetValue(key, out float value) ? value : 0f; }
            set { values[key] = value; }
        }
    }
}
