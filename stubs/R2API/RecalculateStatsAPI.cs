// Stand-in for R2API's R2API.RecalculateStatsAPI: the members the mod calls, not the real library.
using RoR2;
using R2API;

namespace R2API
{
    public partial class RecalculateStatsAPI
    {
        // Every handler adds to the one args object before CharacterBody.RecalculateStats reads it.
        public static event StatHookEventHandler GetStatCoefficients;

        internal static void Collect(global::RoR2.CharacterBody body, StatHookEventArgs args)
        {
            GetStatCoefficients?.Invoke(body, args);
        }

        public partial class StatHookEventArgs
        {
            public float armorAdd;
            public float damageMultAdd;
            public int jumpCountAdd;
            public float moveSpeedMultAdd;
            public float moveSpeedReductionMultAdd;
        }

        public delegate void StatHookEventHandler(global::RoR2.CharacterBody sender, StatHookEventArgs args);
    }
}
