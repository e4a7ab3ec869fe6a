/*
 * Maps a site row in the CAN_Cantiere SQLite table, linked through SQLiteNetExtensions to an
 * optional user and to the site's Wi-Fi networks.
 */
using System.Collections.Generic;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace Zennelix.Models
{
    [Table("CAN_Cantiere")]
    public class CAN_Cantiere
    {
        [PrimaryKey]
        public int CAN_ID { get; set; }
        public string CAN_Nome { get; set; }
        public string CAN_Indirizzo { get; set; }
        public string CAN_Citta { get; set; }
        public string CAN_Country { get; set; }
        public string CAN_Email { get; set; }
        public string CAN_Telefono { get; set; }
        public bool CAN_BeaconPositioning { get; set; }
        /// <summary>
        /// The key is nullable, so a site may have no linked user. The ManyToOne property below is
        /// filled from it only by the extension's relationship calls, not by plain table queries.
        /// </summary>
        [ForeignKey(typeof(AUS_Users))]
        public int? CAN_AUS_USR_Id { get; set; }

        [ManyToOne]
        public AUS_Users AUS_USR_Users { get; set; }
       
        [OneToMany]
        public ICollection<WFC_WiFiCantiere> WFC_WiFiCantiere { get; set; }
    }
}
