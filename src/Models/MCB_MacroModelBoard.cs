/*
 * SQLite row for the MCB_MacroModelBoard table: an id, a description, a board string and several
 * nullable ids of other records.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using SQLite;

namespace Zennelix.Models
{
    [Table("MCB_MacroModelBoard")]
    public class MCB_MacroModelBoard
    {
        public MCB_MacroModelBoard()
        {
        }
        [PrimaryKey]
        public int MCB_Id { get; set; }
        public string MCB_Description { get; set; }
        /// <summary>
        /// These ids are nullable plain integers with no foreign-key attributes, so any of them may
        /// be missing.
        /// </summary>
        public int? MCB_TLC_Id { get; set; }
        public int? MCB_TFC_Id { get; set; }
        public int?  MCB_MCM_Id { get; set; }
        public int? MCB_BAM_Id { get; set; }
        public string MCB_Board { get; set; }
        public int? MCB_ALC_Id { get; set; }
    }
}
