/*
 * Holds 46 string constants, each value spelled exactly like its own constant name. Because they
 * are const, the compiler copies each value into every place that references it. Changing a value
 * therefore needs every referencing assembly rebuilt, or old and new strings will coexist and fail
 * to match.
 */
namespace Zennelix.Models
{
    /// <summary>
    /// The class is static, so it is only a namespace for these constants and cannot be
    /// instantiated.
    /// </summary>
    public static class ClaimType
    {
        /// <summary>
        /// Every value starts with "Show", followed by Menu, Card, Page, Tag or Report and then a
        /// subject. New entries should keep the value identical to the name.
        /// </summary>
        public const string ShowMenuMacchine = "ShowMenuMacchine";
        public const string ShowCardUtilizzo = "ShowCardUtilizzo";
        public const string ShowCardChiavi = "ShowCardChiavi";
        public const string ShowCardAllarmi = "ShowCardAllarmi";
        public const string ShowCardParcoBatterie = "ShowCardParcoBatterie";
        public const string ShowCardInterventi = "ShowCardInterventi";
        public const string ShowCardTempoDiUtilizzo = "ShowCardTempoDiUtilizzo";
        public const string ShowCardSuperficieLavata = "ShowCardSuperficieLavata";
        public const string ShowCardVelocitaMedia = "ShowCardVelocitaMedia";
        public const string ShowCardGeolocalizzazione = "ShowCardGeolocalizzazione";
        public const string ShowCardLocalizzazioneWiFi = "ShowCardLocalizzazioneWiFi";
        public const string ShowCardPositioning = "ShowCardPositioning";
        public const string ShowCardInformazioniContaore = "ShowCardInformazioniContaore";
        public const string ShowCardNotifiche = "ShowCardNotifiche";
        public const string ShowCardGestioneZone = "ShowCardGestioneZone";
        public const string ShowPageReport = "ShowPageReport";
        public const string ShowCardCO2 = "ShowCardCO2";
        public const string ShowCardTelemetria = "ShowCardTelemetria";
        public const string ShowCardParametri = "ShowCardParametri";
        public const string ShowPagePianiManutenzione = "ShowPagePianiManutenzione";
        public const string ShowCardProgrammazioneZone = "ShowCardProgrammazioneZone";
        /// <summary>
        /// The three ShowTagReport values are distinct strings from the ShowReportLite entries that
        /// follow, despite the shared wording.
        /// </summary>
        public const string ShowTagReportReadyToUse = "ShowTagReportReadyToUse";
        public const string ShowTagReportPeriodici = "ShowTagReportPeriodici";
        public const string ShowTagReportLite = "ShowTagReportLite";
        /// <summary>
        /// The ShowReportLite entries end in a letter plus a number: O1–O6, D1–D3, A1–A3, M1–M4,
        /// G1–G2, P1–P2 and C1, plus G2N below.
        /// </summary>
        public const string ShowReportLiteO1 = "ShowReportLiteO1";
        public const string ShowReportLiteO2 = "ShowReportLiteO2";
        public const string ShowReportLiteO3 = "ShowReportLiteO3";
        public const string ShowReportLiteO4 = "ShowReportLiteO4";
        public const string ShowReportLiteO5 = "ShowReportLiteO5";
        public const string ShowReportLiteO6 = "ShowReportLiteO6";
        public const string ShowReportLiteD1 = "ShowReportLiteD1";
        public const string ShowReportLiteD2 = "ShowReportLiteD2";
        public const string ShowReportLiteD3 = "ShowReportLiteD3";
        public const string ShowReportLiteA1 = "ShowReportLiteA1";
        public const string ShowReportLiteA2 = "ShowReportLiteA2";
        public const string ShowReportLiteA3 = "ShowReportLiteA3";
        public const string ShowReportLiteM1 = "ShowReportLiteM1";
        public const string ShowReportLiteM2 = "ShowReportLiteM2";
        public const string ShowReportLiteM3 = "ShowReportLiteM3";
        public const string ShowReportLiteM4 = "ShowReportLiteM4";
        public const string ShowReportLiteG1 = "ShowReportLiteG1";
        public const string ShowReportLiteG2 = "ShowReportLiteG2";
        /// <summary>
        /// G2N is the only suffix with a trailing letter after the digit; its value still matches
        /// its name.
        /// </summary>
        public const string ShowReportLiteG2N = "ShowReportLiteG2N";
        public const string ShowReportLiteP1 = "ShowReportLiteP1";
        public const string ShowReportLiteP2 = "ShowReportLiteP2";
        public const string ShowReportLiteC1 = "ShowReportLiteC1";
    }
}
