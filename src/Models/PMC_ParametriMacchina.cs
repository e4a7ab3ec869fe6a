/*
 * SQLite row that defines one machine parameter: its board id, type, subtype and index, a
 * description, limits, precision, unit, display and edit settings, and an optional dictionary id.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using SQLite;

namespace Zennelix.Models
{
    [Table("PMC_ParametriMacchina")]
    public class PMC_ParametriMacchina
    {
        public PMC_ParametriMacchina()
        {
        }


        [PrimaryKey]
        public int PMC_Id { get; set; }
        public int PMC_MCB_Id { get; set; }
        public int PMC_Tipo { get; set; }
        public int PMC_Tipo_Sub { get; set; }
        public int PMC_Index { get; set; }
        public string PMC_Descrizione { get; set; }
        /// <summary>
        /// Min and Max are integers, while the precision is a float.
        /// </summary>
        public int PMC_Min { get; set; }
        public int PMC_Max { get; set; }
        public float PMC_Precisione{ get; set; }
        public string PMC_UM { get; set; }
        public int PMC_IfNotEditShowValue { get; set; }
        public string PMC_Parametro { get; set; }
        public int PMC_EditLevel { get; set; }
        /// <summary>
        /// Nullable, so a parameter can exist without any dictionary id.
        /// </summary>
        public int? PMC_PMD_Id { get; set; }

    }
}
