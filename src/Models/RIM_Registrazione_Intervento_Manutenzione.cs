/*
 * A maintenance record usable both as a SQLite row and as a data contract. It holds a local
 * auto-increment key alongside a separate nullable RIM_Id.
 */
using SQLite;
using System.Runtime.Serialization;

namespace Zennelix.Models
{
    [DataContract]
    public class RIM_Registrazione_Intervento_Manutenzione
    {
        [DataMember]
        [PrimaryKey, AutoIncrement]
        public int RIM_Local { get; set; }
        
        [DataMember]
        public int? RIM_Id { get; set; }
        
        [DataMember]
        public int? RIM_MCC_Id { get; set; }
        
        [DataMember]
        public int? RIM_Tipo { get; set; }
        
        [DataMember]
        public System.DateTime RIM_DateTime { get; set; }
        
        [DataMember]
        public string RIM_Nome_Tecnico { get; set; }

        [DataMember]
        public int? RIM_AUS_Id { get; set; }

        [DataMember]
        public string RIM_Note { get; set; }

    }
}
