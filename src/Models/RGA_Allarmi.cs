/*
 * Alarm record for a machine serial at a given time, with an optional alarm code and two URL
 * strings.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using SQLite;

namespace Zennelix.Models
{
    public class RGA_Allarmi
    {
        public RGA_Allarmi()
        {
        }
        public int RGA_Id { get; set; }
        public DateTime RGA_DateTime { get; set; }
        public int RGA_MCC_Numero_Serie_MS { get; set; }
        public int? RGA_Allarmi1 { get; set; }
        public string RGA_Url_Tooltip { get; set; }
        public string RGA_Url_Segnalazione { get; set; }
    }
}
