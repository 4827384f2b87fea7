/*
 * Builds the survivor's display text and registers it under string keys that all share one prefix.
 * Init adds the English set and then the Spanish set. English goes straight to Language.Add, while
 * each Spanish entry goes through the private AddSpanish overload, which repeats it once for each
 * code in spanishLanguages. Both sets use the same keys, so a key added to one method should be
 * added to the other. Every number in the skill texts is a literal in this class, turned into text
 * by P or by a format specifier, so the text changes only when these literals change.
 */
using SasukeShippudenMod.Modules;
using System.Linq;

namespace SasukeShippudenMod.Survivors.SasukeShippuden
{
    /// <summary>
    /// Init has no guard, so each call adds every key again.
    /// </summary>
    public static class SasukeTokens
    {
        // Every Spanish text is registered for both of these languages.
        private static readonly string[] spanishLanguages = new string[] { "es-419", "es-ES" };

        // Damage coefficients of the Kusanagi combo blows.
        private static readonly float[] comboBlows = new float[] { 1.6f, 1f, 0.7f, 1.3f, 1.8f };

        // damageCoefficient as the percent it deals.
        private static string P(float coefficient) => (100f * coefficient).ToString("0");

        /// <summary>
        /// The two methods share no state, so calling them in this order only decides which set
        /// reaches Language first.
        /// </summary>
        public static void Init()
        {
            AddEnglish();
            AddSpanish();
        }

        private static void AddEnglish()
        {
            // AddSpanish keeps its own copy of this prefix, so a change here must be made there
            // too, or the keys of the two languages will no longer match.
            string prefix = "QUANENIA_SASUKESHIPPUDEN_";
            // Environment.NewLine is CRLF on Windows and LF elsewhere, so the paragraph breaks in
            // desc depend on the platform.
            string nl = System.Environment.NewLine;

            // Each hint ends in two line breaks, the last one included, so the text closes with a
            // blank line. The colour tag is placed after the first sentence, so it comes before
            // all of the hints.
            string desc = "Sasuke fights with two natures: his fire sets enemies up and his lightning cashes in." + "<color=#CCD3E0>" + nl + nl +
                "< ! > Hitting what burns heats the sky (the number by your crosshair); Kirin spends all the heat: wider, and more bolts." + nl + nl +
                "< ! > Every blow of your blade leaps to nearby enemies and calls Kirin sooner." + nl + nl +
                "< ! > The loop: Katon on the group, Chidori in and cut, then Kirin." + nl + nl +
                "< ! > Chakra control: hold Jump against a wall to run on it." + nl + nl +
                "< ! > Your jutsu and your kills fill the Cursed Seal: press X to wake its second state and take to the air." + nl + nl;

            Language.Add(prefix + "NAME", "Sasuke (Shippuden)");
            Language.Add(prefix + "DESCRIPTION", desc);
            Language.Add(prefix + "SUBTITLE", "The Avenger");
            Language.Add(prefix + "LORE", "He left the Leaf to grow strong enough to kill his brother. Orochimaru taught him, and he took what he learned and left him too. The day he finally met Itachi, he heated the sky with fire and brought the storm down on him.");

            Language.Add(prefix + "OUTRO_FLAVOR", "..and so he left, one step closer to his brother.");
            Language.Add(prefix + "OUTRO_FAILURE", "..and so he vanished, his revenge unfinished.");

            Language.Add(prefix + "SKIN_NARUTO_NAME", "Naruto's Outfit");
            Language.Add(prefix + "SKIN_HEBI_NAME", "Hebi");

            // - - PASSIVE - - 
            Language.Add(prefix + "PASSIVE_NAME", "Two Natures");
            // A format such as {15f:0} writes 15 and {0.15f:0.##} writes 0.15, while {2} is just
            // the integer 2. P(0.4f) gives 40, so the first clause reads "leaps to 2 enemies
            // within 15m for 40%". Values with decimals take their separator from the culture the
            // process runs under, not from the token's language.
            string passive =
                // lightning
                $"<style=cIsDamage>Lightning</style>: every Kusanagi blow " +
                $"<style=cIsDamage>leaps</style> to {2} enemies within {15f:0}m for " +
                $"<style=cIsDamage>{P(0.4f)}%</style> and takes {0.15f:0.##}s off Kirin. " +
                // fire
                $"<style=cIsDamage>Fire</style>: Katon <style=cIsDamage>ignites</style>; every hit on a burning enemy and every burn tick " +
                $"<style=cIsDamage>heats the sky</style> (no limit, {20f:0}s a point). Kirin spends it.";
            Language.Add(prefix + "PASSIVE_DESCRIPTION", passive);

            // - - ABILITIES - - 
            Language.Add(prefix + "PRIMARY_KUSANAGI_NAME", "Kusanagi");
            // comboBlows.Min() is 0.7 and Max() is 1.8, so P gives 70 and 180 and the range reads
            // 70-180%. Changing or adding a blow in comboBlows updates this range in both
            // languages.
            string kusanagi =
                $"<style=cIsUtility>Agile.</style> Cuts and kicks for <style=cIsDamage>{P(comboBlows.Min())}-{P(comboBlows.Max())}%</style>, " +
                $"then the <style=cIsDamage>Chidori-to</style> thrust: <style=cIsDamage>{P(4.5f)}%</style> " +
                $"through a {8f:0}m line, <style=cIsDamage>stunning</style>. " +
                $"In the air, looking down, a dive: <style=cIsDamage>{P(3f)}%</style> in {5f:0}m.";
            Language.Add(prefix + "PRIMARY_KUSANAGI_DESCRIPTION", kusanagi);

            Language.Add(prefix + "SECONDARY_KATON_NAME", "Katon");
            // Each P call multiplies by 100 and rounds to a whole number: 5 gives 500%, 3 gives
            // 300% and 8 gives 800%.
            string katon =
                $"Tap: a Great Fireball, <style=cIsDamage>{P(5f)}%</style> in {6f:0}m, the ground left burning. " +
                $"Hold: a <style=cIsDamage>huge</style> one that rolls through enemies (<style=cIsDamage>{P(3f)}%</style>) and bursts " +
                $"for <style=cIsDamage>{P(8f)}%</style> in {12f:0}m. Both <style=cIsDamage>ignite</style>.";
            Language.Add(prefix + "SECONDARY_KATON_DESCRIPTION", katon);

            Language.Add(prefix + "UTILITY_CHIDORI_NAME", "Chidori");
            // {20f:0} and {4f:0} print as 20 and 4, and P(3f) and P(2f) give 300% and 200%.
            string chidori =
                $"Charge {20f:0}m, <style=cIsUtility>invulnerable</style>: <style=cIsDamage>{P(3f)}%</style> " +
                $"and a <style=cIsDamage>stun</style> to every enemy you cross, then a burst for <style=cIsDamage>{P(2f)}%</style> " +
                $"in {4f:0}m. {2} charges.";
            Language.Add(prefix + "UTILITY_CHIDORI_DESCRIPTION", chidori);

            Language.Add(prefix + "SPECIAL_KIRIN_NAME", "Kirin");
            // {0.1f:0.#} drops trailing zeros and writes 0.1, and {2f:0} writes 2, so the text
            // reads "+0.1m a point (up to 15m)" with one 200% bolt for every 2 points.
            string kirin =
                $"A dragon of lightning strikes where you aim: <style=cIsDamage>{P(10f)}%</style> in {9f:0}m, " +
                $"<style=cIsDamage>stunning</style>. Spends all the <style=cIsDamage>heat</style>: +{0.1f:0.#}m a point " +
                $"(up to {15f:0}m) and a bolt of <style=cIsDamage>{P(2f)}%</style> for every " +
                $"{2f:0} points.";
            Language.Add(prefix + "SPECIAL_KIRIN_DESCRIPTION", kirin);
        }

        /// <summary>
        /// Mirrors AddEnglish key for key, with its own prefix and texts. The literals and P calls
        /// are repeated here rather than shared, so a number changed in one method must be changed
        /// in the other.
        /// </summary>
        private static void AddSpanish()
        {
            string prefix = "QUANENIA_SASUKESHIPPUDEN_";
            string nl = System.Environment.NewLine;

            string desc = "Sasuke pelea con dos naturalezas: su fuego prepara a los enemigos y su rayo lo cobra." + "<color=#CCD3E0>" + nl + nl +
                "< ! > Golpear lo que arde calienta el cielo (el número junto a tu mira); Kirin gasta todo el calor: cae más amplio y con más rayos." + nl + nl +
                "< ! > Cada golpe de tu hoja salta a enemigos cercanos y adelanta a Kirin." + nl + nl +
                "< ! > El ciclo: Katon al grupo, entras con el Chidori y cortas, y Kirin." + nl + nl +
                "< ! > Control del chakra: mantén Saltar contra una pared para correr por ella." + nl + nl +
                "< ! > Tus jutsus y tus bajas llenan el Sello maldito: pulsa X para despertar su segundo estado y alzar el vuelo." + nl + nl;

            // Inside this class, the two-argument calls resolve to the private AddSpanish
            // overload, not to Language.Add, so every Spanish text is registered once per language
            // code.
            AddSpanish(prefix + "NAME", "Sasuke (Shippuden)");
            AddSpanish(prefix + "DESCRIPTION", desc);
            AddSpanish(prefix + "SUBTITLE", "El vengador");
            AddSpanish(prefix + "LORE", "Dejó la Hoja para hacerse lo bastante fuerte como para matar a su hermano. Orochimaru le enseñó, y él tomó lo que aprendió y también lo dejó atrás. El día que por fin se encontró con Itachi, calentó el cielo con fuego y le hizo caer la tormenta encima.");

            AddSpanish(prefix + "OUTRO_FLAVOR", "..y así se fue, un paso más cerca de su hermano.");
            AddSpanish(prefix + "OUTRO_FAILURE", "..y así desapareció, con su venganza sin cumplir.");

            AddSpanish(prefix + "SKIN_NARUTO_NAME", "Atuendo de Naruto");
            AddSpanish(prefix + "SKIN_HEBI_NAME", "Hebi");

            // - - PASSIVE - - 
            AddSpanish(prefix + "PASSIVE_NAME", "Dos naturalezas");
            // Same values as the English passive, except that the units gain a space, as in "15 m"
            // and "0.15 s".
            string passive =
                // rayo
                $"<style=cIsDamage>Rayo</style>: cada golpe de tu Kusanagi " +
                $"<style=cIsDamage>salta</style> a {2} enemigos a {15f:0} m con " +
                $"<style=cIsDamage>{P(0.4f)}%</style> y quita {0.15f:0.##} s a Kirin. " +
                // fuego
                $"<style=cIsDamage>Fuego</style>: el Katon <style=cIsDamage>prende</style>; cada golpe a un enemigo que arde y cada tic de quemadura " +
                $"<style=cIsDamage>calienta el cielo</style> (sin límite, {20f:0} s por punto). Kirin lo gasta.";
            AddSpanish(prefix + "PASSIVE_DESCRIPTION", passive);

            // - - HABILIDADES - - 
            AddSpanish(prefix + "PRIMARY_KUSANAGI_NAME", "Kusanagi");
            // Same 70-180% range as the English text, taken from the shared comboBlows array.
            string kusanagi =
                $"<style=cIsUtility>Ágil.</style> Tajos y patadas de <style=cIsDamage>{P(comboBlows.Min())}-{P(comboBlows.Max())}%</style> " +
                $"y la estocada de <style=cIsDamage>Chidori-tō</style>: <style=cIsDamage>{P(4.5f)}%</style> " +
                $"en una línea de {8f:0} m, <style=cIsDamage>aturde</style>. " +
                $"En el aire, mirando abajo, un picado: <style=cIsDamage>{P(3f)}%</style> en {5f:0} m.";
            AddSpanish(prefix + "PRIMARY_KUSANAGI_DESCRIPTION", kusanagi);

            AddSpanish(prefix + "SECONDARY_KATON_NAME", "Katon");
            string katon =
                $"Pulsado: una Gran bola de fuego, <style=cIsDamage>{P(5f)}%</style> en {6f:0} m, que deja el suelo ardiendo. " +
                $"Mantenido: una <style=cIsDamage>enorme</style> que arrolla a los enemigos (<style=cIsDamage>{P(3f)}%</style>) y estalla " +
                $"con <style=cIsDamage>{P(8f)}%</style> en {12f:0} m. Las dos <style=cIsDamage>queman</style>.";
            AddSpanish(prefix + "SECONDARY_KATON_DESCRIPTION", katon);

            AddSpanish(prefix + "UTILITY_CHIDORI_NAME", "Chidori");
            string chidori =
                $"Embistes {20f:0} m, <style=cIsUtility>invulnerable</style>: <style=cIsDamage>{P(3f)}%</style> " +
                $"y <style=cIsDamage>aturdimiento</style> a cada enemigo que cruzas, y un estallido final de <style=cIsDamage>{P(2f)}%</style> " +
                $"en {4f:0} m. {2} cargas.";
            AddSpanish(prefix + "UTILITY_CHIDORI_DESCRIPTION", chidori);

            AddSpanish(prefix + "SPECIAL_KIRIN_NAME", "Kirin");
            string kirin =
                $"Un dragón de rayo cae donde apuntas: <style=cIsDamage>{P(10f)}%</style> en {9f:0} m, " +
                $"<style=cIsDamage>aturde</style>. Gasta todo el <style=cIsDamage>calor</style>: +{0.1f:0.#} m por punto " +
                $"(hasta {15f:0} m) y un rayo de <style=cIsDamage>{P(2f)}%</style> por cada " +
                $"{2f:0} puntos.";
            AddSpanish(prefix + "SPECIAL_KIRIN_DESCRIPTION", kirin);
        }

        /// <summary>
        /// Calls the three-argument Language.Add once for each entry of spanishLanguages, es-419
        /// first and then es-ES, with the same token and text each time.
        /// </summary>
        private static void AddSpanish(string token, string text)
        {
            foreach (string lang in spanishLanguages)
            {
                Language.Add(token, text, lang);
            }
        }
    }
}
