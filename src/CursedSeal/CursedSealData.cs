/*
 * Holds the numbers for the Cursed Seal and the text that shows them to players.
 * CursedSealStaticValues only stores constants and two arrays. CursedSealTokens.Init builds the
 * English and Spanish names and descriptions from those same values, so changing a number also
 * changes the text. Percentages shown in the text come from P, which turns a damage coefficient
 * into a whole percent.
 */
using SasukeShippudenMod.Modules;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.CursedSeal
{
    // Tuning for the Cursed Seal second state. The dark chakra is a gauge: your jutsu fill
    // it, each kill adds a little, and there's a button to turn back. It drains while the
    // state lasts. What's left when you turn back spends itself on the sky.
    public static class CursedSealStaticValues
    {
        // the gauge
        public const float gaugeMax = 100f;
        public const float enterThreshold = 25f;    // it can be entered from this much
        /// <summary>
        /// At 5 a second, a full 100 gauge lasts 20 s with nothing added, and a gauge at the 25
        /// entry mark lasts 5 s.
        /// </summary>
        public const float drainPerSecond = 5f;
        /// <summary>
        /// Starting from an empty gauge, five jutsu (30) reach the 25 entry mark but four (24) do
        /// not. One boss kill (20) is worth more than three jutsu (18).
        /// </summary>
        public const float gaugePerJutsu = 6f;
        public const float gaugePerKill = 2f;
        public const float gaugePerEliteKill = 8f;
        public const float gaugePerBossKill = 20f;

        // what you leave behind turns into heat on the sky
        public const float leftoverHeatPerPercent = 0.5f;

        // running empty leaves you worn out
        public const float exhaustionDuration = 4f;
        public const float exhaustionMoveSlow = 0.43f;

        public const float modelScale = 1f;

        // flight and movement
        public const float hoverFromRise = 0.5f;
        public const float hoverClimbCoefficient = 1.5f;
        public const float glideFallSpeed = 3f;
        public const float flightSteering = 30f;
        public const float fastFlightSpeedCoefficient = 2.2f;
        public const float fastFlightAcceleration = 60f;
        public const float hoverMoveSpeed = 3f;
        public const float hoverMoveStopSpeed = 1.5f;

        // Enter: seal shockwave
        public const float enterSpreadDuration = 0.25f;
        public const float enterDuration = 0.6f;
        public const float enterRadius = 10f;
        public const float enterDamageCoefficient = 3f;
        public const float enterForce = 1500f;
        public const float enterInvulnerability = 0.5f;

        // Exit
        public const float exitDuration = 0.45f;

        // the finisher of each strike
        public const float strikeFinisherForce = 800f;
        public const float strikeFinisherKillForce = 2000f;

        // the strike chain, and the air claws and fireball after a Wing Beat
        public static readonly float[] strikeDamageCoefficients = { 2.2f, 2.2f, 1.7f, 4.8f };
        public static readonly float[] strikeDurations = { 0.45f, 0.5f, 0.65f, 0.7f };
        public const float airClawDamageCoefficient = 0.85f;
        public const float airClawDuration = 0.6f;
        public const float airFireDamageCoefficient = 3.5f;
        public const float airFireRadius = 5f;
        public const float airFireDuration = 0.5f;
        public const float airFireSpeed = 60f;

        // Chidori: a dark charge that bursts on the first enemy
        public const float chidoriCooldown = 5f;
        public const float chidoriGatherDuration = 0.25f;
        public const float chidoriDistance = 30f;
        public const float chidoriSpeed = 60f;
        /// <summary>
        /// The Chidori text shows these two added together: 8 + 3 = 11, shown as 1100%.
        /// </summary>
        public const float chidoriDamageCoefficient = 8f;
        public const float chidoriBurstDamageCoefficient = 3f;
        public const float chidoriBurstRadius = 5f;
        public const float chidoriContactRadius = 1.6f;
        public const float chidoriCraterRadius = 6f;
        public const float chidoriDiveMinAngle = 35f;
        public const float chidoriDiveMaxDuration = 2f;
        public const float chidoriRecoverDuration = 0.4f;

        // Wing Beat: a short flit, invulnerable for a little
        public const float flapCooldown = 3f;
        public const int flapCharges = 2;
        /// <summary>
        /// 15 m at 60 m/s takes a quarter second, the same as flapInvulnerability.
        /// </summary>
        public const float flapDistance = 15f;
        public const float flapSpeed = 60f;
        public const float flapInvulnerability = 0.25f;
        // the wings thrust away whatever is near
        public const float flapPushRadius = 6f;
        public const float flapPushForce = 2500f;

        // how long after a Wing Beat the air claws and fireball are open
        public const float wingFuryDuration = 4f;

        // Phoenix Flower: six shuriken seek out enemies
        public const float phoenixCooldown = 8f;
        public const int phoenixShuriken = 6;
        public const float phoenixDamageCoefficient = 2.5f;
        public const float phoenixRadius = 2.5f;
        public const float phoenixRange = 40f;
        public const float phoenixSpeed = 55f;
        /// <summary>
        /// SealPhoenix divides this by attack speed. At attack speed 1 the state lasts 0.5 s.
        /// </summary>
        public const float phoenixDuration = 0.5f;
        /// <summary>
        /// The first throw comes a fifth into the state; the rest spread over the next fifth
        /// (phoenixSpread).
        /// </summary>
        public const float phoenixFireShare = 0.2f;
        /// <summary>
        /// At attack speed 1, the first shuriken leaves at 0.1 s and the rest 0.02 s apart, with
        /// the sixth at 0.2 s.
        /// </summary>
        public const float phoenixSpread = 0.2f;
    }

    /// <summary>
    /// Registers the English and Spanish text for the seal and its four skills. Every value is read
    /// from CursedSealStaticValues, so the text follows the tuning.
    /// </summary>
    public static class CursedSealTokens
    {
        private static string P(float coefficient)
        {
            // Multiplies by 100 and rounds to a whole number with no decimals: 2.2 gives "220" and
            // 0.85 gives "85". The caller adds the "%" sign.
            return (100 * coefficient).ToString("0");
        }

        public static void Init()
        {
            // Every key is this prefix plus a suffix. The Spanish entries below must use the same
            // keys so that each language fills in the same token.
            const string p = "QUANENIA_SASUKESHIPPUDEN_";

            Language.Add(p + "CURSEDSEAL_NAME", "Cursed Seal: Second State");
            // The "0" format prints whole numbers, so 25 shows as "25%" and the 10 m radius as
            // "10m".
            Language.Add(p + "CURSEDSEAL_DESCRIPTION",
                $"Your jutsu and kills fill it. From <style=cIsUtility>{CursedSealStaticValues.enterThreshold:0}%</style>: dark chakra bursts for <style=cIsDamage>{P(CursedSealStaticValues.enterDamageCoefficient)}%</style> in {CursedSealStaticValues.enterRadius:0}m and you <style=cIsUtility>fly</style> (hold Jump to climb, sprint to fly fast). " +
                $"Drains {CursedSealStaticValues.drainPerSecond:0}% a second. Turn back with X: what's left <style=cIsDamage>heats the sky</style>. If it runs out, you're <style=cIsHealth>worn out for {CursedSealStaticValues.exhaustionDuration:0}s</style>.");

            Language.Add(p + "CURSEDSEAL_BLOWS_NAME", "Seal Blows");
            // This line joins strings with + instead of an interpolated string, so each value goes
            // through P directly.
            Language.Add(p + "CURSEDSEAL_BLOWS_DESCRIPTION",
                "<style=cIsUtility>Agile.</style> Fists, the wings' hands and the Kusanagi: <style=cIsDamage>" + P(CursedSealStaticValues.strikeDamageCoefficients[0]) + "%</style> to <style=cIsDamage>" + P(CursedSealStaticValues.strikeDamageCoefficients[3]) + "%</style>. " +
                $"For {CursedSealStaticValues.wingFuryDuration:0}s after a Wing Beat, in the air: wing claws for <style=cIsDamage>{P(CursedSealStaticValues.airClawDamageCoefficient)}%</style> and a fireball for <style=cIsDamage>{P(CursedSealStaticValues.airFireDamageCoefficient)}%</style>, <style=cIsDamage>igniting</style>.");

            Language.Add(p + "CURSEDSEAL_CHIDORI_NAME", "Seal Chidori");
            Language.Add(p + "CURSEDSEAL_CHIDORI_DESCRIPTION", $"Charge {CursedSealStaticValues.chidoriDistance:0}m with a dark Chidori: it bursts on the first enemy for <style=cIsDamage>{P(CursedSealStaticValues.chidoriDamageCoefficient + CursedSealStaticValues.chidoriBurstDamageCoefficient)}%</style> in {CursedSealStaticValues.chidoriBurstRadius:0}m, <style=cIsDamage>stunning</style>.");

            Language.Add(p + "CURSEDSEAL_FLAP_NAME", "Wing Beat");
            // flapCharges is an int and prints as "2" with no formatting.
            Language.Add(p + "CURSEDSEAL_FLAP_DESCRIPTION", $"A wing beat flings you {CursedSealStaticValues.flapDistance:0}m, <style=cIsUtility>invulnerable</style> for a moment, and thrusts away whatever is near. {CursedSealStaticValues.flapCharges} charges.");

            Language.Add(p + "CURSEDSEAL_PHOENIX_NAME", "Phoenix Flower");
            // Six shuriken with a 40 m range and 250% each.
            Language.Add(p + "CURSEDSEAL_PHOENIX_DESCRIPTION",
                $"<style=cIsDamage>{CursedSealStaticValues.phoenixShuriken} fire shuriken</style> that seek enemies (up to {CursedSealStaticValues.phoenixRange:0}m): <style=cIsDamage>{P(CursedSealStaticValues.phoenixDamageCoefficient)}%</style> each, <style=cIsDamage>igniting</style>.");

            AddSpanish(p + "CURSEDSEAL_NAME", "Sello maldito: segundo estado");
            // Same values as the English text. These Spanish strings put a space before "%" and
            // "m" in some places but not inside the damage styles.
            AddSpanish(p + "CURSEDSEAL_DESCRIPTION",
                $"Lo llenan tus jutsus y tus bajas. Desde el <style=cIsUtility>{CursedSealStaticValues.enterThreshold:0} %</style>: el chakra oscuro estalla con <style=cIsDamage>{P(CursedSealStaticValues.enterDamageCoefficient)}%</style> en {CursedSealStaticValues.enterRadius:0} m y <style=cIsUtility>vuelas</style> (mantén Saltar para subir, esprinta para volar rápido). " +
                $"Baja un {CursedSealStaticValues.drainPerSecond:0} % por segundo. Vuelve con X: lo que quede <style=cIsDamage>calienta el cielo</style>. Si se agota, quedas <style=cIsHealth>agotado {CursedSealStaticValues.exhaustionDuration:0} s</style>.");

            AddSpanish(p + "CURSEDSEAL_BLOWS_NAME", "Golpes del sello");
            AddSpanish(p + "CURSEDSEAL_BLOWS_DESCRIPTION",
                "<style=cIsUtility>Ágil.</style> Puños, las manos de las alas y la Kusanagi: de <style=cIsDamage>" + P(CursedSealStaticValues.strikeDamageCoefficients[0]) + "%</style> a <style=cIsDamage>" + P(CursedSealStaticValues.strikeDamageCoefficients[3]) + "%</style>. " +
                $"Durante {CursedSealStaticValues.wingFuryDuration:0} s tras un Aleteo, en el aire: zarpazos de ala de <style=cIsDamage>{P(CursedSealStaticValues.airClawDamageCoefficient)}%</style> y una bola de fuego de <style=cIsDamage>{P(CursedSealStaticValues.airFireDamageCoefficient)}%</style> que <style=cIsDamage>quema</style>.");

            AddSpanish(p + "CURSEDSEAL_CHIDORI_NAME", "Chidori del sello");
            AddSpanish(p + "CURSEDSEAL_CHIDORI_DESCRIPTION", $"Embistes {CursedSealStaticValues.chidoriDistance:0} m con un Chidori oscuro: estalla en el primer enemigo con <style=cIsDamage>{P(CursedSealStaticValues.chidoriDamageCoefficient + CursedSealStaticValues.chidoriBurstDamageCoefficient)}%</style> en {CursedSealStaticValues.chidoriBurstRadius:0} m, <style=cIsDamage>aturde</style>.");

            AddSpanish(p + "CURSEDSEAL_FLAP_NAME", "Aleteo");
            AddSpanish(p + "CURSEDSEAL_FLAP_DESCRIPTION", $"Un aleteo te lanza {CursedSealStaticValues.flapDistance:0} m, <style=cIsUtility>invulnerable</style> un instante, y aparta a los que estén cerca. {CursedSealStaticValues.flapCharges} cargas.");

            AddSpanish(p + "CURSEDSEAL_PHOENIX_NAME", "Hōsenka");
            AddSpanish(p + "CURSEDSEAL_PHOENIX_DESCRIPTION",
                $"<style=cIsDamage>{CursedSealStaticValues.phoenixShuriken} shuriken de fuego</style> que buscan a los enemigos (hasta {CursedSealStaticValues.phoenixRange:0} m): <style=cIsDamage>{P(CursedSealStaticValues.phoenixDamageCoefficient)}%</style> cada uno, <style=cIsDamage>queman</style>.");
        }

        // both Spanish locales get the same text
        private static readonly string[] spanishLanguages = { "es-419", "es-ES" };

        /// <summary>
        /// Registers the same text once for each locale in spanishLanguages, so both Spanish
        /// variants share every string.
        /// </summary>
        private static void AddSpanish(string token, string text)
        {
            foreach (string language in spanishLanguages)
            {
                Language.Add(token, text, language);
            }
        }
    }
}
