/*
 * Maps a WFC_WiFiCantiere table row holding an SSID and password for one CAN_Cantiere.
 * SQLiteNetExtensions links the row to that record through WFC_CAN_Id and exposes it as the
 * WFC_CAN_ navigation property.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace Zennelix.Models
{
    [Table("WFC_WiFiCantiere")]
    public class WFC_WiFiCantiere
    {
        [PrimaryKey]
        public int WFC_Id { get; set; }

        [ForeignKey(typeof(CAN_Cantiere))]
        public int WFC_CAN_Id { get; set; }
        
        public string WFC_SSID { get; set; }
        public string WFC_Password { get; set; }


        [ManyToOne]
        public virtual CAN_Cantiere WFC_CAN_ { get; set; }
    }
}
