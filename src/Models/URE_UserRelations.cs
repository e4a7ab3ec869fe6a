/*
 * Maps one row of the URE_UserRelations SQLite table, keyed by URE_Id, pairing two ids under a
 * type code.
 */
using SQLite;

namespace Zennelix.Models
{
    [Table("URE_UserRelations")]
    public class URE_UserRelations
    {
        [PrimaryKey]
        public int URE_Id { get; set; }
        public int URE_AUS_Id1 { get; set; }
        public int URE_AUS_Id2 { get; set; }
        public int URE_Type { get; set; }
    }
}
