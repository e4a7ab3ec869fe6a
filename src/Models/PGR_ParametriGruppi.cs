/*
 * SQLite row that links a parameter group to a board id and a value-group id, with optional type
 * and subtype.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using SQLite;

namespace Zennelix.Models
{
    [Table("PGR_ParametriGruppi")]
    public class PGR_ParametriGruppi
    {
        public PGR_ParametriGruppi()
        {
        }
        [PrimaryKey]
        public int PGR_Id { get; set; }
        /// <summary>
        /// These ids are plain integers with no foreign-key attributes.
        /// </summary>
        public int PGR_MCB_ID { get; set; }
        public int? PGR_Tipo { get; set; }
        public int? PGR_Tipo_Sub { get; set; }
        public int PGR_PGV_Id { get; set; }
    }
}
