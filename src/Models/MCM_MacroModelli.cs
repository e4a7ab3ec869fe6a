/*
 * SQLite row for the MCM_MacroModelli table: an id with a name and a description.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using SQLite;

namespace Zennelix.Models
{
    [Table("MCM_MacroModelli")]
    public class MCM_MacroModelli
    {
        public MCM_MacroModelli()
        {
        }
        [PrimaryKey]
        public int MCM_Id { get; set; }
        public string MCM_Description { get; set; }
        public string MCM_Name { get; set; }
    }
}
