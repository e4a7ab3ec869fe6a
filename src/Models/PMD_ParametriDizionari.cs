/*
 * SQLite row for a parameter dictionary: an id and a description.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using SQLite;

namespace Zennelix.Models
{
    [Table("PMD_ParametriDizionari")]
    public class PMD_ParametriDizionari
    {
        public PMD_ParametriDizionari() { }
        [PrimaryKey]
        public int PMD_Id { get; set; }
        public string PMD_Description { get; set; }
    }
}
