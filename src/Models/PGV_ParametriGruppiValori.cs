/*
 * SQLite row for a parameter group value: an id, a group string and a description.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using SQLite;

namespace Zennelix.Models
{
    [Table("PGV_ParametriGruppiValori")]
    public class PGV_ParametriGruppiValori
    {
        public PGV_ParametriGruppiValori() { }
        [PrimaryKey]
        public int PGV_Id { get; set; }
        public string PGV_Group { get; set; }
        public string PGV_Description { get; set; }
    }
}
