/*
 * Holds the app's shared constants, nested inside one Constants class. These are enums for machine
 * state, battery type, anomaly, sweeping state, tabs, user relations and connection type; string
 * keys for pages, telemetry fields, languages and identity roles; hex color palettes; unit
 * factors; and a geocoding URL. Nothing here has behavior beyond static initialization. The
 * Xamarin.Forms import serves the Color array, and the URL is assembled from the key field at type
 * initialization.
 */
using Xamarin.Forms;

namespace Zennelix
{
    public class Constants
	{
        /// <summary>
        /// UNKNOWN is pinned to -1 and the rest count up from 0: ON 0, STANDBY 1, OFF 2, ON_WIFI 3.
        /// Casting an int outside -1..3 to this enum still succeeds and yields an unnamed value.
        /// </summary>
        public enum EnumStatoMacchina
        {
            UNKNOWN = -1,
            ON = 0,
            STANDBY,
            OFF,
            ON_WIFI,
        }

       
        /// <summary>
        /// Values are implicit from 0, so GEL is 0 through WET1 at 4. Reordering or inserting
        /// members shifts every later number, which matters wherever the integer is stored or
        /// exchanged.
        /// </summary>
        public enum EnumTipoBatteria
        {
            GEL = 0,
            WET,
            XFC,
            GEL1,
            WET1
        }
        /// <summary>
        /// UNKNOWN is -1 and the rest follow from 0: TOOLS_GREEN 0, TOOLS_ORANGE 1, X 2.
        /// </summary>
        public enum EnumAnomaliaMacchina
        {
            UNKNOWN = -1,
            TOOLS_GREEN = 0,
            TOOLS_ORANGE,
            X
        }

        /// <summary>
        /// Colors are hex strings in "#RRGGBB" form. As const they can be used in attributes and
        /// switch cases, and they are copied into the code that references them.
        /// </summary>
        public static class colors
        {
            public const string nero = "#000000";
            public const string blu = "#1D8FCE";
            public const string rosso = "#E40000";
            public const string bianco = "#FFFFFF";
            public const string GrigioScuro = "#253039";
            public const string GrigioCarouselDrarevex = "#303E48";
            public const string GrigioChiaro="#B8B8B8";
            public const string neroZennelix = "#1D2328";
            public const string GrigioChiaroBar = "#F0F0F0";
            public const string NeroBar = "#191E21";
            public const string GrigioScritte = "#787878";
            public const string GrigioLoginDrarevex = "#26323A";
        }

        /// <summary>
        /// Numbering starts at 1 and every member is explicit, so default(stateSpazz), which is 0,
        /// matches no member.
        /// </summary>
        public enum stateSpazz
        {
            STATO_ON = 1,
            TRASFERIMENTO = 2,
            ASCIUGATURA = 3,
            SPAZZAMENTO = 4,
            SPAZZAMENTO_CON_ASPIRAZIONE = 5,
            SPAZZAMENTO_LATERALI = 6,
            SIDE_BRUSH = 7,
        }

        /// <summary>
        /// Constant page-name keys grouped in a struct that has no instance fields, so only its
        /// const members carry meaning.
        /// </summary>
        public struct EnumPage
        {
            public const string Cantiere = "Cantiere";
            public const string Flotta = "Flotta";
            public const string Detail = "Detail";

        }

        /// <summary>
        /// Implicit numbering gives Zennelix 0, Drarevex 1, Telvolor 2.
        /// </summary>
        public enum AppType {Zennelix, Drarevex,Telvolor };


        /// <summary>
        /// As a const double this value is compiled into each caller, so changing it requires
        /// rebuilding the code that uses it.
        /// </summary>
        public const double efficienza_batt = 0.92;

        /// <summary>
        /// Public static and writable, unlike the const members around it.
        /// </summary>
        public static string ApiKey = "YOUR_GOOGLE_API_KEY";

        /// <summary>
        /// Built once during static initialization by concatenation. Static initializers run in
        /// declaration order, so ApiKey is already set here, but reassigning ApiKey later does not
        /// update this string. It ends with "latlng=", so callers append coordinates to complete
        /// the query.
        /// </summary>
        public static string getLocationGoogleAPI = "https://maps.googleapis.com/maps/api/geocode/json?key=" + ApiKey + "&latlng=";

        /// <summary>
        /// Getter-only property over one array: the reference cannot be replaced, but its elements
        /// can still be overwritten. The same 54-entry sequence is written three times, giving 162
        /// strings, so index i and index i + 54 yield the same color.
        /// </summary>
        public static string[] VettColorOperatori { get; } = { "#F781BF", "#8DD3C7", "#BEBADA", "#FB8072", "#80B1D3", "#FDB462", "#FCCDE5", "#BC80BD", "#FFED6F", "#C4EAFF", "#CF8C00", "#1B9E77", "#D95F02", "#E7298A", "#E6AB02", "#A6761D", "#0097FF", "#00D067", "#000000", "#252525", "#525252", "#737373", "#969696", "#bdbdbd", "#f43600", "#4ba93b", "#5779bb", "#927acc", "#97ee3f", "#bf3947", "#9f5b00", "#f48758", "#8caed6", "#f2b94f", "#eff26e", "#e43872", "#d9b100", "#9d7a00", "#698cff", "#d9d9d9", "#00d27e", "#d06800", "#009f82", "#c49200", "#cbe8ff", "#fecddf", "#c27eb6", "#8cd2ce", "#c4b8d9", "#f883b0", "#a49100", "#f48800", "#27d0df", "#a04a9b","#F781BF", "#8DD3C7", "#BEBADA", "#FB8072", "#80B1D3", "#FDB462", "#FCCDE5", "#BC80BD", "#FFED6F", "#C4EAFF", "#CF8C00", "#1B9E77", "#D95F02", "#E7298A", "#E6AB02", "#A6761D", "#0097FF", "#00D067", "#000000", "#252525", "#525252", "#737373", "#969696", "#bdbdbd", "#f43600", "#4ba93b", "#5779bb", "#927acc", "#97ee3f", "#bf3947", "#9f5b00", "#f48758", "#8caed6", "#f2b94f", "#eff26e", "#e43872", "#d9b100", "#9d7a00", "#698cff", "#d9d9d9", "#00d27e", "#d06800", "#009f82", "#c49200", "#cbe8ff", "#fecddf", "#c27eb6", "#8cd2ce", "#c4b8d9", "#f883b0", "#a49100", "#f48800", "#27d0df", "#a04a9b","#F781BF", "#8DD3C7", "#BEBADA", "#FB8072", "#80B1D3", "#FDB462", "#FCCDE5", "#BC80BD", "#FFED6F", "#C4EAFF", "#CF8C00", "#1B9E77", "#D95F02", "#E7298A", "#E6AB02", "#A6761D", "#0097FF", "#00D067", "#000000", "#252525", "#525252", "#737373", "#969696", "#bdbdbd", "#f43600", "#4ba93b", "#5779bb", "#927acc", "#97ee3f", "#bf3947", "#9f5b00", "#f48758", "#8caed6", "#f2b94f", "#eff26e", "#e43872", "#d9b100", "#9d7a00", "#698cff", "#d9d9d9", "#00d27e", "#d06800", "#009f82", "#c49200", "#cbe8ff", "#fecddf", "#c27eb6", "#8cd2ce", "#c4b8d9", "#f883b0", "#a49100", "#f48800", "#27d0df", "#a04a9b" };

        /// <summary>
        /// Parsed with Color.FromHex during static initialization into 34 entries. The first 16 are
        /// their own set and the last 18 match the start of VettColorOperatori. It is a public
        /// non-readonly field, so any code can replace the whole array.
        /// </summary>
        public static Color[] operatorColors = { Color.FromHex("#F781BF"),
             Color.FromHex("#8F82BC"),
             Color.FromHex("#554595"),
             Color.FromHex("#1C9AD7"),
             Color.FromHex("#3B73AD"),
             Color.FromHex("#65009A"),
             Color.FromHex("#CF30FF"),
             Color.FromHex("#6766FF"),
             Color.FromHex("#9A6599"),
             Color.FromHex("#FF00FE"),
             Color.FromHex("#3034F5"),
             Color.FromHex("#D19AFF"),
             Color.FromHex("#660030"),
             Color.FromHex("#FA97D0"),
             Color.FromHex("#D0CEFF"),
             Color.FromHex("#00019A"),
             Color.FromHex("#F781BF"),
        Color.FromHex("#8DD3C7"),
        Color.FromHex("#BEBADA"),
        Color.FromHex("#FB8072"),
        Color.FromHex("#80B1D3"),
        Color.FromHex("#FDB462"),
        Color.FromHex("#FCCDE5"),
        Color.FromHex("#BC80BD"),
        Color.FromHex("#FFED6F"),
        Color.FromHex("#C4EAFF"),
        Color.FromHex("#CF8C00"),
        Color.FromHex("#1B9E77"),
        Color.FromHex("#D95F02"),
        Color.FromHex("#E7298A"),
        Color.FromHex("#E6AB02"),
        Color.FromHex("#A6761D"),
        Color.FromHex("#0097FF"),
        Color.FromHex("#00D067")

    };
        /// <summary>
        /// NO_ONE is 0, so a never-assigned field of this type, such as DataFile.selTaps, reads as
        /// NO_ONE.
        /// </summary>
        public enum TapsSelected
        {
            NO_ONE = 0,
            FLOTTA,
            CANTIERI,
            MAPS
        }


        /// <summary>
        /// Numbered 0 through 5 in declaration order, from DealerToCustomer to CustomerToSiteResp.
        /// </summary>
        public enum UserRelation
        {
            DealerToCustomer = 0,
            DealerToTech,
            AdminToService,
            DealerToService,
            ServiceToTech,
            CustomerToSiteResp,
        };

        /// <summary>
        /// Telemetry key names; each value spells its identifier except the GIU constant below,
        /// whose value ends in "Giu". Default string comparison is case-sensitive, so keys must
        /// match exactly.
        /// </summary>
        public static class ConstantsTelemetria
        {
            public const string caricaBatteria = "caricaBatteria";
            public const string microMarcia = "microMarcia";
            public const string multiMode = "multiMode";
            public const string consensoMotoreAspirazione = "consensoMotoreAspirazione";
            public const string microSedile = "microSedile";
            public const string consensoMotoreSpazzole = "consensoMotoreSpazzole";
            public const string microFreno = "microFreno";
            public const string imageElettrovalvola = "imageElettrovalvola";
            public const string pompaAcqua = "pompaAcqua";
            public const string pompaChimico = "pompaChimico";
            public const string martinettoTergiPavimentoSU = "martinettoTergiPavimentoSU";
            public const string martinettoBasamentoSU = "martinettoBasamentoSU";
            public const string elettroFreno = "elettroFreno";
            public const string elettroValvola = "elettroValvola";
            public const string consensoSPLaterali = "consensoSPLaterali";
            public const string spLaterali = "spLaterali";
            public const string scuotiFiltro = "scuotiFiltro";
            public const string paddleMarciaIndietro = "paddleMarciaIndietro";
            public const string paddlePower = "paddlePower";
            public const string levaBasamento = "levaBasamento";
            public const string levaTergipavimento = "levaTergipavimento";
            public const string microExtrapressione = "microExtrapressione";
            public const string galleggianteSoluzioneRiserva = "galleggianteSoluzioneRiserva";
            public const string galleggianteRecuperoVuoto = "galleggianteRecuperoVuoto";
            public const string galleggianteRecuperoPieno = "galleggianteRecuperoPieno";
            public const string spazzolaLateraleAbilitato = "spazzolaLateraleAbilitato";
            public const string ricicloAbilitato = "ricicloAbilitato";
            public const string pompaRiciclo = "pompaRiciclo";
            public const string martinettoBasamentoGiu = "martinettoBasamentoGiu";
            public const string elettrovalvolaSpLaterale = "elettrovalvolaSpLaterale";
            public const string martinettoSpazzolaLaterale = "martinettoSpazzolaLaterale";
            public const string luciFariLavoro = "luciFariLavoro";
            public const string luciFariPosizione = "luciFariPosizione";
            public const string luciFariStop = "luciFariStop";
            public const string luciFariRetro = "luciFariRetro";
            public const string dosatoreAbilitato = "dosatoreAbilitato";
            /// <summary>
            /// This constant and the next have values that differ only in the case of one letter,
            /// so under ordinal comparison they match different keys.
            /// </summary>
            public const string martinettoTergipavimentoGIU = "martinettoTergipavimentoGiu";
            public const string martinettoTergiPavimentoGIU = "martinettoTergiPavimentoGiu";
            public const string correnteMotoreAspirazione = "correnteMotoreAspirazione";
            public const string motoreSpazzole = "motoreSpazzole";
            public const string correnteMotoreTrazione = "correnteMotoreTrazione";
            public const string tensioneMotoreTrazione = "tensioneMotoreTrazione";
            public const string batterie = "batterie";
            public const string riferimentoPedale = "riferimentoPedale";
            public const string velocita = "velocita";
            public const string motoreSpazzole2 = "motoreSpazzole2";
            public const string motoreSpazzolaLaterale = "motoreSpazzolaLaterale";
            public const string tensioneMotoreAspirazione = "tensioneMotoreAspirazione";
        }



        /// <summary>
        /// Explicit values 0 to 2, with NONE as the default of the type.
        /// </summary>
        public enum ConnectionType { NONE = 0, DATA_CONN = 1, WIFI_CONN = 2 }






        /// <summary>
        /// Values are language names written in each language, not culture codes.
        /// </summary>
        public struct Language
        {
            public const string IT = "Italiano";
            public const string GB = "English (UK)";
            public const string US = "English (USA)";
            public const string ES = "Español";
            public const string FR = "Français";
            public const string DE = "Deutsch";
            public const string NL = "Nederlandse";
            public const string RU = "Pусский";
            public const string JP = "日本の";
            public const string CN = "中国";
            public const string PL = "Polski";
            public const string LT = "Lietuvis";
            public const string EO = "Labels";
        }

        /// <summary>
        /// Role name strings; default string equality against them is case-sensitive, so "admin"
        /// does not match Admin.
        /// </summary>
        public struct IdentityRoles
        {
            public const string SuperAdmin = "SuperAdmin";
            public const string Admin = "Admin";
            public const string Customer = "Customer";
            public const string Dealer = "Dealer";
            public const string ServiceCenter = "ServiceCenter";
            public const string Technical = "Technical";
            public const string SiteResponsible = "SiteResponsible";
            public const string LangManager = "LangManager";
            public const string SuperClient = "SuperClient";
            public const string DealerAdmin = "DealerAdmin";
            public const string SuperDealer = "SuperDealer";
            public const string Buyer = "Buyer";
        }

        /// <summary>
        /// Decimale and Imperiale are bools, so a unit-system flag is true for decimal and false
        /// for imperial. The doubles act as multipliers, for example 5 * Libbre = 5 * 2.20462 =
        /// 11.0231.
        /// </summary>
        public struct EnumUnitaDiMisura
        {
            public const bool Decimale = true;
            public const bool Imperiale = false;
            public const double Yard = 1.19599;
            public const double Libbre = 2.20462;
            public const double SqFeet = 10.7639;
        }
    }
}
