/*
 * SQLite row describing one machine with its last location fields, its owners and its site, plus
 * computed properties that classify the machine. The model-based properties look up MDL_Modelli in
 * App.database by MCC_MDL_Id_Macchina on every read. The serial shown to the user depends on
 * whether the logged-in user is an admin and on DataFile.Instance.customModels. The ManyToOne
 * properties hold related records and are separate from the nullable foreign-key ids.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Linq;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace Zennelix.Models
{
    [Table("MCC_RGL_Machines")]
    public class MCC_RGL_Machines
    {
        public MCC_RGL_Machines() {}
        [PrimaryKey]
        public int MCC_Id { get; set; }
        public int? MCC_Numero_Serie_MS { get; set; }
        public long MCC_Numero_Serie_ZENNELIX { get; set; }
        public string MCC_Modello { get; set; }
        public string MCC_Time_Zone { get; set; }
        public string MCC_MCB_Board { get; set; }
        public string RGL_DateTime { get; set; }
        public int RGL_MCC_Numero_Serie_MS { get; set; }
        public double? RGL_Latitudine { get; set; }
        public double? RGL_Longitudine { get; set; }
        public int? MCC_MDL_Id_Macchina { get; set; }
        public int? MCC_Lunghezza_Spazzola { get; set; }
        public int? MCC_Cicli_Stimati_Batteria { get; set; }
        public int? MCC_Lunghezza_Spazzola_Inch { get; set; }
        public string superficieTotale { get; set; }
        public string MCC_Numero_Serie_ZENNELIX_Alias { get; set; }
        public double CoefficienteCO2 { get; set; }
        public double? MCC_Battery_Capacity_C5 { get; set; }
        public double RendimentoCB { get; set; }
        public bool MCC_KitDisinfector { get; set; }
        public int Stato { get; set; }
        /// <summary>
        /// Two separate foreign keys point at AUS_Users, each paired with its own ManyToOne
        /// property below.
        /// </summary>
        [ForeignKey(typeof(AUS_Users))]
        public int? MCC_AUS_USR_Id { get; set; }
        [ForeignKey(typeof(AUS_Users))]
        public int? MCC_AUS_DLR_Id { get; set; }
        [ForeignKey(typeof(CAN_Cantiere))]
        public int? MCC_CAN_Id { get; set; }

        /// <summary>
        /// These navigation properties are filled by SQLiteNetExtensions from the matching
        /// foreign-key ids when children are loaded; otherwise they stay null.
        /// </summary>
        [ManyToOne]
        public CAN_Cantiere CAN_Cantiere { get; set; }
        [ManyToOne]
        public AUS_Users AUS_USR_Users { get; set; }
        [ManyToOne]
        public AUS_Users AUS_DLR_Users { get; set; }

        /// <summary>
        /// Non-admins, and anyone viewing a machine whose model is in customModels, see the alias
        /// or, when it is empty, the serial in parentheses, for example "(12345)". Admins viewing
        /// any other model see the bare serial "12345".
        /// </summary>
        public string NumeroSerieAlias
        {
            get
            {
                // When MCC_MDL_Id_Macchina is null, the predicate is false for every entry, so the
                // count is zero and only the admin flag decides.
                if (!DataFile.Instance.userLogged.IsAdmin || DataFile.Instance.customModels.Where(x => (MCC_MDL_Id_Macchina.HasValue ? x.MDL_Id == MCC_MDL_Id_Macchina.Value : false)).Count() > 0)
                {
                    if (MCC_Numero_Serie_ZENNELIX_Alias != null && MCC_Numero_Serie_ZENNELIX_Alias != string.Empty)
                        return MCC_Numero_Serie_ZENNELIX_Alias;
                    else
                        return "(" + MCC_Numero_Serie_ZENNELIX.ToString() + ")";
                }
                else
                    return MCC_Numero_Serie_ZENNELIX.ToString(); }
        }
        /// <summary>
        /// Defers to the model's own GetMacroType through a database read; a machine with no model
        /// id counts as WASHER_DRYER.
        /// </summary>
        public int GetMacroType
        {

            get {
                if (MCC_MDL_Id_Macchina.HasValue)
                {
                    return App.database.Get<MDL_Modelli>(MCC_MDL_Id_Macchina).GetMacroType;
                }
                else
                {
                    return MDL_Modelli.MacroType.WASHER_DRYER;
                }
            }
        }
        /// <summary>
        /// Queries the database on every access and returns null when no model id is set.
        /// </summary>
        public MDL_Modelli Model
        {
            get
            {
                if (MCC_MDL_Id_Macchina.HasValue)
                {
                    return App.database.Get<MDL_Modelli>(MCC_MDL_Id_Macchina);
                }
                else
                {
                    return null;
                }
            }
        }
        /// <summary>
        /// Each of these flags runs GetMacroType, and therefore one database read, per evaluation.
        /// </summary>
        public bool IsWasherDryer => GetMacroType == MDL_Modelli.MacroType.WASHER_DRYER;
        public bool IsSpazzatrice => GetMacroType == MDL_Modelli.MacroType.BRUSHER;
        public bool IsCombined => GetMacroType == MDL_Modelli.MacroType.COMBINED;
        /// <summary>
        /// True when the model is flagged as a sanitizer or the machine has the disinfector kit.
        /// Model is read twice, so two queries run, and any exception yields false.
        /// </summary>
        public bool IsSanitizer {
            get {
                try
                {
                    if (Model != null)
                        return Model.MDL_Sanitizer || MCC_KitDisinfector;
                    else
                        return false;
                }
                catch { return false; }
            }
        }
    }
}
