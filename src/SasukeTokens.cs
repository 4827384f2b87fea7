/*
 * Registers every display string for the character under keys built from one shared prefix.
 * English is registered first, then the same keys in two Spanish locales. Init is the only public
 * entry and calls the two builders in turn. Most skill descriptions are interpolated strings that
 * read SasukeStaticValues at the moment Init runs. Damage coefficients are printed as whole
 * percentages through P, and other numbers through format strings such as "0" and "0.#". The
 * combo's damage range comes from LINQ's Min and Max over comboBlows.
 */
using System;
using System.Linq;
using static SasukeShippudenMod.Modules.Language;

namespace SasukeShippudenMod.Survivors.SasukeShippuden
{
    /// <summary>
    /// P multiplies by 100 and formats with "0", which rounds away float error: 100 × 1.6 prints
    /// "160", and 0.3 × 100, which is slightly above 30 in float, still prints "30".
    /// </summary>
    public static class SasukeTokens
    {
        // a damage coefficient as a whole percentage
        private static string P(float coefficient) => (100f * coefficient).ToString("0");

        public static void Init()
        {
            // English goes first, then Spanish. The two builders share one list of keys, so a key
            // added to one has no translation unless the other adds it too.
            AddEnglish();
            AddSpanish();
        }

        private static void AddEnglish()
        {
            // The key prefix. AddSpanish repeats this same literal, and the two must match
            // exactly, or the Spanish strings land under different keys.
            string p = "QUANENIA_SASUKESHIPPUDEN_";
            // Environment.NewLine, so the line breaks in the description follow the platform the
            // text is built on.
            string nl = System.Environment.NewLine;

            // The colour tag comes after the opening sentence, so only the hint lines follow it.
            string description = "Sasuke fights with two natures: his fire sets enemies up and his lightning cashes in."
             + "<color=#CCD3E0>" + nl + nl
             + "< ! > Hitting what burns heats the sky (the number by your crosshair); Kirin spends all the heat: wider, and more bolts." + nl + nl
             + "< ! > Every blow of your blade leaps to nearby enemies and calls Kirin sooner." + nl + nl
             + "< ! > The loop: Katon on the group, Chidori in and cut, then Kirin." + nl + nl
             + "< ! > Chakra control: hold Jump against a wall to run on it." + nl + nl
             + "< ! > Your jutsu and your kills fill the Cursed Seal: press X to wake its second state and take to the air." + nl + nl;

            // English keys use the two-argument Add with no language given. The Spanish builder
            // names each language explicitly.
            Add(p + "NAME", "Sasuke (Shippuden)");
            Add(p + "DESCRIPTION", description);
            Add(p + "SUBTITLE", "The Avenger");
            Add(p + "LORE", "He left the Leaf to grow strong enough to kill his brother. Orochimaru taught him, and he took what he learned and left him too. The day he finally met Itachi, he heated the sky with fire and brought the storm down on him.");
            Add(p + "OUTRO_FLAVOR", "..and so he left, one step closer to his brother.");
            Add(p + "OUTRO_FAILURE", "..and so he vanished, his revenge unfinished.");

            Add(p + "SKIN_NARUTO_NAME", "Naruto's Outfit");
            Add(p + "SKIN_HEBI_NAME", "Hebi");

            Add(p + "PASSIVE_NAME", "Two Natures");
            // Every number in this text is read when Init runs: 2 targets, 15m, P(0.4) = 40%,
            // 0.15s and 20s. The "0.##" value is formatted with the current culture's decimal
            // separator, whichever language is being registered.
            Add(p + "PASSIVE_DESCRIPTION",
                $"<style=cIsDamage>Lightning</style>: every Kusanagi blow <style=cIsDamage>leaps</style> to {SasukeStaticValues.chainTargets} enemies " +
                $"within {SasukeStaticValues.chainRange:0}m for <style=cIsDamage>{P(SasukeStaticValues.chainDamageCoefficient)}%</style> " +
                $"and takes {SasukeStaticValues.lightningKirinRefund:0.##}s off Kirin. " +
                $"<style=cIsDamage>Fire</style>: Katon <style=cIsDamage>ignites</style>; every hit on a burning enemy and every burn tick " +
                $"<style=cIsDamage>heats the sky</style> (no limit, {SasukeStaticValues.heatLifetime:0}s a point). Kirin spends it.");

            Add(p + "PRIMARY_KUSANAGI_NAME", "Kusanagi");
            // comboBlows holds the five pre-thrust coefficients, so Min and Max give 0.7 and 1.8
            // and the text reads "70-180%". The finisher cut and fire coefficients are not in that
            // array and never widen the range. comboBlows is declared last, but it is filled with
            // the other static fields before Init can run.
            Add(p + "PRIMARY_KUSANAGI_DESCRIPTION", "<style=cIsUtility>Agile.</style>" +
                $" Cuts and kicks for <style=cIsDamage>{P(comboBlows.Min())}-{P(comboBlows.Max())}%</style>, then the <style=cIsDamage>Chidori-to</style> thrust: " +
                $"<style=cIsDamage>{P(SasukeStaticValues.thrustDamageCoefficient)}%</style> through a {SasukeStaticValues.thrustLength:0}m line, <style=cIsDamage>stunning</style>. " +
                $"In the air, looking down, a dive: <style=cIsDamage>{P(SasukeStaticValues.diveDamageCoefficient)}%</style> in {SasukeStaticValues.diveRadius:0}m.");

            Add(p + "SECONDARY_KATON_NAME", "Katon");
            // The tap reads the fireball constants and the hold reads the greatFireball constants,
            // so tuning one leaves the other's text unchanged.
            Add(p + "SECONDARY_KATON_DESCRIPTION", $"Tap: a Great Fireball, <style=cIsDamage>{P(SasukeStaticValues.fireballDamageCoefficient)}%</style> in {SasukeStaticValues.fireballRadius:0}m, the ground left burning. " +
                $"Hold: a <style=cIsDamage>huge</style> one that rolls through enemies (<style=cIsDamage>{P(SasukeStaticValues.greatFireballPassDamageCoefficient)}%</style>) and bursts " +
                $"for <style=cIsDamage>{P(SasukeStaticValues.greatFireballDamageCoefficient)}%</style> in {SasukeStaticValues.greatFireballRadius:0}m. Both <style=cIsDamage>ignite</style>.");

            Add(p + "UTILITY_CHIDORI_NAME", "Chidori");
            // chidoriCharges is an int interpolated with no format, so 2 prints as "2 charges".
            Add(p + "UTILITY_CHIDORI_DESCRIPTION", $"Charge {SasukeStaticValues.chidoriDistance:0}m, <style=cIsUtility>invulnerable</style>: <style=cIsDamage>{P(SasukeStaticValues.chidoriDamageCoefficient)}%</style> and a <style=cIsDamage>stun</style> to every enemy you cross, " +
                $"then a burst for <style=cIsDamage>{P(SasukeStaticValues.chidoriBurstDamageCoefficient)}%</style> in {SasukeStaticValues.chidoriBurstRadius:0}m. {SasukeStaticValues.chidoriCharges} charges.");

            Add(p + "SPECIAL_KIRIN_NAME", "Kirin");
            // kirinRadiusPerHeat uses "0.#", at most one decimal, so 0.1 prints "+0.1m".
            // kirinHeatPerBolt uses "0", so a fractional value would be rounded in the text.
            Add(p + "SPECIAL_KIRIN_DESCRIPTION", $"A dragon of lightning strikes where you aim: <style=cIsDamage>{P(SasukeStaticValues.kirinDamageCoefficient)}%</style> in {SasukeStaticValues.kirinRadius:0}m, <style=cIsDamage>stunning</style>. " +
                $"Spends all the <style=cIsDamage>heat</style>: +{SasukeStaticValues.kirinRadiusPerHeat:0.#}m a point (up to {SasukeStaticValues.kirinMaxRadius:0}m) and a bolt of <style=cIsDamage>{P(SasukeStaticValues.kirinStormBoltDamageCoefficient)}%</style> for every {SasukeStaticValues.kirinHeatPerBolt:0} points.");

            Add(p + "UTILITY_MANDA_NAME", "Kuchiyose: Daija");
            // The invulnerable time is the sum of two constants, formatted after adding: 2.1 + 0.4
            // gives "2.5s".
            Add(p + "UTILITY_MANDA_DESCRIPTION", $"A giant white snake bursts out of the ground and winds round you: <style=cIsUtility>invulnerable</style> while it wraps you ({SasukeStaticValues.mandaWrapDuration + SasukeStaticValues.mandaHoldDuration:0.#}s), nothing can drag you and its coils push enemies away. " +
                $"Then it shoots out {SasukeStaticValues.mandaChargeDistance:0}m where you aim: <style=cIsDamage>{P(SasukeStaticValues.mandaDamageCoefficient)}%</style> to every enemy it crushes and a slam of <style=cIsDamage>{P(SasukeStaticValues.mandaSlamDamageCoefficient)}%</style> in {SasukeStaticValues.mandaSlamRadius:0}m, <style=cIsDamage>stunning</style>.");

            Add(p + "SPECIAL_EISO_NAME", "Chidori Eisō");
            // Three per-heat figures appear here. eisoBlastDamagePerHeat goes through P ("+30%"),
            // eisoBlastRadiusPerHeat uses "0.##" ("+0.12m"), and eisoHeatPerBranch uses "0"
            // ("every 4 points").
            Add(p + "SPECIAL_EISO_DESCRIPTION", $"A spear of lightning shoots out where you aim, through every enemy: <style=cIsDamage>{P(SasukeStaticValues.eisoLineDamageCoefficient)}%</style>, <style=cIsDamage>stunning</style>, and bursts where it ends: <style=cIsDamage>{P(SasukeStaticValues.eisoBlastDamageCoefficient)}%</style> in {SasukeStaticValues.eisoBlastRadius:0}m, <style=cIsDamage>stunning</style>. " +
                $"Spends all the <style=cIsDamage>heat</style>: the burst +<style=cIsDamage>{P(SasukeStaticValues.eisoBlastDamagePerHeat)}%</style> and +{SasukeStaticValues.eisoBlastRadiusPerHeat:0.##}m a point (up to {SasukeStaticValues.eisoMaxBlastRadius:0}m), and a branch of <style=cIsDamage>{P(SasukeStaticValues.eisoBranchDamageCoefficient)}%</style> out of the spear to an enemy near it for every {SasukeStaticValues.eisoHeatPerBranch:0} points.");
        }

        /// <summary>
        /// Builds the same keys as AddEnglish, in the same order, but hands each pair to the
        /// two-string overload below instead of Add.
        /// </summary>
        private static void AddSpanish()
        {
            // Must equal the prefix in AddEnglish, or these strings go under keys that no English
            // text shares.
            string p = "QUANENIA_SASUKESHIPPUDEN_";

            // Writes System.Environment.NewLine inline where AddEnglish uses its nl local; the
            // resulting text is the same.
            string description = "Sasuke pelea con dos naturalezas: su fuego prepara a los enemigos y su rayo lo cobra."
             + "<color=#CCD3E0>" + System.Environment.NewLine + System.Environment.NewLine
             + "< ! > Golpear lo que arde calienta el cielo (el número junto a tu mira); Kirin gasta todo el calor: cae más amplio y con más rayos." + System.Environment.NewLine + System.Environment.NewLine
             + "< ! > Cada golpe de tu hoja salta a enemigos cercanos y adelanta a Kirin." + System.Environment.NewLine + System.Environment.NewLine
             + "< ! > El ciclo: Katon al grupo, entras con el Chidori y cortas, y Kirin." + System.Environment.NewLine + System.Environment.NewLine
             + "< ! > Control del chakra: mantén Saltar contra una pared para correr por ella." + System.Environment.NewLine + System.Environment.NewLine
             + "< ! > Tus jutsus y tus bajas llenan el Sello maldito: pulsa X para despertar su segundo estado y alzar el vuelo." + System.Environment.NewLine + System.Environment.NewLine;

            // Overloads are chosen by argument count, so this call goes to the two-string
            // AddSpanish, not to the parameterless method it sits in.
            AddSpanish(p + "NAME", "Sasuke (Shippuden)");
            AddSpanish(p + "DESCRIPTION", description);
            AddSpanish(p + "SUBTITLE", "El vengador");
            AddSpanish(p + "LORE", "Dejó la Hoja para hacerse lo bastante fuerte como para matar a su hermano. Orochimaru le enseñó, y él tomó lo que aprendió y también lo dejó atrás. El día que por fin se encontró con Itachi, calentó el cielo con fuego y le hizo caer la tormenta encima.");
            AddSpanish(p + "OUTRO_FLAVOR", "..y así se fue, un paso más cerca de su hermano.");
            AddSpanish(p + "OUTRO_FAILURE", "..y así desapareció, con su venganza sin cumplir.");

            AddSpanish(p + "SKIN_NARUTO_NAME", "Atuendo de Naruto");
            AddSpanish(p + "SKIN_HEBI_NAME", "Hebi");

            AddSpanish(p + "PASSIVE_NAME", "Dos naturalezas");
            // Uses the same values and formats as the English passive, with a space before each
            // unit: "15 m", "0.15 s".
            AddSpanish(p + "PASSIVE_DESCRIPTION",
                $"<style=cIsDamage>Rayo</style>: cada golpe de tu Kusanagi <style=cIsDamage>salta</style> a {SasukeStaticValues.chainTargets} enemigos a {SasukeStaticValues.chainRange:0} m " +
                $"con <style=cIsDamage>{P(SasukeStaticValues.chainDamageCoefficient)}%</style> y quita {SasukeStaticValues.lightningKirinRefund:0.##} s a Kirin. " +
                $"<style=cIsDamage>Fuego</style>: el Katon <style=cIsDamage>prende</style>; cada golpe a un enemigo que arde y cada tic de quemadura " +
                $"<style=cIsDamage>calienta el cielo</style> (sin límite, {SasukeStaticValues.heatLifetime:0} s por punto). Kirin lo gasta.");

            AddSpanish(p + "PRIMARY_KUSANAGI_NAME", "Kusanagi");
            // comboBlows gives the same "70-180%" range as the English text.
            AddSpanish(p + "PRIMARY_KUSANAGI_DESCRIPTION", "<style=cIsUtility>Ágil.</style>" +
                $" Tajos y patadas de <style=cIsDamage>{P(comboBlows.Min())}-{P(comboBlows.Max())}%</style> y la estocada de <style=cIsDamage>Chidori-tō</style>: " +
                $"<style=cIsDamage>{P(SasukeStaticValues.thrustDamageCoefficient)}%</style> en una línea de {SasukeStaticValues.thrustLength:0} m, <style=cIsDamage>aturde</style>. " +
                $"En el aire, mirando abajo, un picado: <style=cIsDamage>{P(SasukeStaticValues.diveDamageCoefficient)}%</style> en {SasukeStaticValues.diveRadius:0} m.");

            AddSpanish(p + "SECONDARY_KATON_NAME", "Katon");
            AddSpanish(p + "SECONDARY_KATON_DESCRIPTION", $"Pulsado: una Gran bola de fuego, <style=cIsDamage>{P(SasukeStaticValues.fireballDamageCoefficient)}%</style> en {SasukeStaticValues.fireballRadius:0} m, que deja el suelo ardiendo. " +
                $"Mantenido: una <style=cIsDamage>enorme</style> que arrolla a los enemigos (<style=cIsDamage>{P(SasukeStaticValues.greatFireballPassDamageCoefficient)}%</style>) y estalla " +
                $"con <style=cIsDamage>{P(SasukeStaticValues.greatFireballDamageCoefficient)}%</style> en {SasukeStaticValues.greatFireballRadius:0} m. Las dos <style=cIsDamage>queman</style>.");

            AddSpanish(p + "UTILITY_CHIDORI_NAME", "Chidori");
            AddSpanish(p + "UTILITY_CHIDORI_DESCRIPTION", $"Embistes {SasukeStaticValues.chidoriDistance:0} m, <style=cIsUtility>invulnerable</style>: <style=cIsDamage>{P(SasukeStaticValues.chidoriDamageCoefficient)}%</style> y <style=cIsDamage>aturdimiento</style> a cada enemigo que cruzas, " +
                $"y un estallido final de <style=cIsDamage>{P(SasukeStaticValues.chidoriBurstDamageCoefficient)}%</style> en {SasukeStaticValues.chidoriBurstRadius:0} m. {SasukeStaticValues.chidoriCharges} cargas.");

            AddSpanish(p + "SPECIAL_KIRIN_NAME", "Kirin");
            AddSpanish(p + "SPECIAL_KIRIN_DESCRIPTION", $"Un dragón de rayo cae donde apuntas: <style=cIsDamage>{P(SasukeStaticValues.kirinDamageCoefficient)}%</style> en {SasukeStaticValues.kirinRadius:0} m, <style=cIsDamage>aturde</style>. " +
                $"Gasta todo el <style=cIsDamage>calor</style>: +{SasukeStaticValues.kirinRadiusPerHeat:0.#} m por punto (hasta {SasukeStaticValues.kirinMaxRadius:0} m) y un rayo de <style=cIsDamage>{P(SasukeStaticValues.kirinStormBoltDamageCoefficient)}%</style> por cada {SasukeStaticValues.kirinHeatPerBolt:0} puntos.");

            AddSpanish(p + "UTILITY_MANDA_NAME", "Kuchiyose: Daija");
            // Uses the same 2.1 + 0.4 sum as the English text, printed "2.5 s".
            AddSpanish(p + "UTILITY_MANDA_DESCRIPTION", $"Una serpiente blanca gigante sale del suelo y se enrosca a tu alrededor: <style=cIsUtility>invulnerable</style> mientras te envuelve ({SasukeStaticValues.mandaWrapDuration + SasukeStaticValues.mandaHoldDuration:0.#} s), nada puede arrastrarte y sus anillos empujan a los enemigos. " +
                $"Después sale disparada {SasukeStaticValues.mandaChargeDistance:0} m hacia donde apuntas: <style=cIsDamage>{P(SasukeStaticValues.mandaDamageCoefficient)}%</style> a cada enemigo que arrolla y un golpe final de <style=cIsDamage>{P(SasukeStaticValues.mandaSlamDamageCoefficient)}%</style> en {SasukeStaticValues.mandaSlamRadius:0} m que <style=cIsDamage>aturde</style>.");

            AddSpanish(p + "SPECIAL_EISO_NAME", "Chidori Eisō");
            AddSpanish(p + "SPECIAL_EISO_DESCRIPTION", $"Una lanza de rayo sale hacia donde apuntas y atraviesa a todos: <style=cIsDamage>{P(SasukeStaticValues.eisoLineDamageCoefficient)}%</style>, <style=cIsDamage>aturde</style>, y estalla donde acaba: <style=cIsDamage>{P(SasukeStaticValues.eisoBlastDamageCoefficient)}%</style> en {SasukeStaticValues.eisoBlastRadius:0} m, <style=cIsDamage>aturde</style>. " +
                $"Gasta todo el <style=cIsDamage>calor</style>: el estallido +<style=cIsDamage>{P(SasukeStaticValues.eisoBlastDamagePerHeat)}%</style> y +{SasukeStaticValues.eisoBlastRadiusPerHeat:0.##} m por punto (hasta {SasukeStaticValues.eisoMaxBlastRadius:0} m), y una rama de <style=cIsDamage>{P(SasukeStaticValues.eisoBranchDamageCoefficient)}%</style> que nace de la lanza hacia un enemigo cercano por cada {SasukeStaticValues.eisoHeatPerBranch:0} puntos.");
        }

        /// <summary>
        /// Registers one text under each code in spanishLanguages, so every Spanish string is added
        /// twice, once for es-419 and once for es-ES.
        /// </summary>
        private static void AddSpanish(string token, string text)
        {
            // An empty spanishLanguages array would register nothing, and a repeated code would
            // call Add twice with the same language.
            foreach (string language in spanishLanguages)
                Add(token, text, language);
        }

        /// <summary>
        /// Static field initialisers run before any static method of the class, so this array is
        /// filled before the overload above reads it.
        /// </summary>
        private static readonly string[] spanishLanguages = { "es-419", "es-ES" };

        // the damage of the combo's blows before the thrust
        private static readonly float[] comboBlows = new float[]
        {
            SasukeStaticValues.kusanagiJabDamageCoefficient,
            SasukeStaticValues.kusanagiCutDamageCoefficient,
            SasukeStaticValues.kusanagiKickDamageCoefficient,
            SasukeStaticValues.kusanagiDrawCutDamageCoefficient,
            SasukeStaticValues.kusanagiFourthDamageCoefficient
        };
    }
}
