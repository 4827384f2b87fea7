/*
 * Static tallies of Heat-spending casts, updated through Count. Report formats one summary line
 * and resets all four counters.
 */
using RoR2;
using UnityEngine;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Components
{
    // Session counters for casts that spend Heat; Report returns them and starts over.
    public static class HeatStats
    {
        private static int casts;
        private static int cold;
        private static int heat;
        private static int bolts;

        public static void Count(int spent, int boltCount)
        {
            // A cast that spent nothing counts only as cold and adds no heat or bolts.
            if (spent <= 0) { cold++; return; }

            casts++;
            heat += spent;
            bolts += boltCount;
        }

        public static string Report()
        {
            // Max(1, casts) keeps the average finite with no casts. For example, 3 casts and 10
            // heat show avg 3.3.
            string report = $"\n    heat cashed: Kirin {casts}x, {heat} heat (avg {(float)heat / Mathf.Max(1, casts):0.0}), {bolts} bolts; cold {cold}x;";
            cold = casts = heat = bolts = 0;
            return report;
        }
    }
}
