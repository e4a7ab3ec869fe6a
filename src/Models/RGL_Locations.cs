/*
 * Location record for a machine serial at a given time, with latitude and longitude that may be
 * null.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using SQLite;

namespace Zennelix.Models
{
    public class RGL_Locations
    {
        public RGL_Locations()
        {
        }
        public long RGL_Id { get; set; }
        public DateTime RGL_DateTime { get; set; }
        public int RGL_MCC_Numero_Serie_MS { get; set; }
        public double? RGL_Latitudine { get; set; }
        public double? RGL_Longitudine { get; set; }
    }
}
