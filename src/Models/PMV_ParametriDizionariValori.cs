/*
 * SQLite row for one entry of a parameter dictionary, pairing an integer key with a string value
 * under a dictionary id.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using SQLite;

namespace Zennelix.Models
{
    [Table("PMV_ParametriDizionariValori")]
    public class PMV_ParametriDizionariValori
    {
        public PMV_ParametriDizionariValori()
        {
        }
        [PrimaryKey]
        public int PMV_Id { get; set; }

        public int PMV_PMD_Id { get; set; }
        public int PMV_Key { get; set; }
        public string PMV_Value { get; set; }

    }
}
