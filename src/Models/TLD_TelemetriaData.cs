/*
 * Describes one field configuration row with key, port, mode, multiplier, byte count, unit and
 * position settings. The multiplier, byte count, position and update time are nullable, so
 * consumers must handle unset values.
 */
namespace Zennelix.Models
{
    public class TLD_TelemetriaData
    {
        public int TLD_Id { get; set; }

        public int TLD_TLC_Id { get; set; }

        /// <summary>
        /// The same kind of string key as TLF_App_Key, which getListTelemetriaModel uses as its
        /// dictionary key.
        /// </summary>
        public string TLD_App_Key { get; set; }

        public string TLD_Port_Res { get; set; }

        public string TLD_Read_Mode { get; set; }

        public string TLD_Field { get; set; }

        public double? TLD_Field_Multiplier { get; set; }

        public int? TLD_Byte_To_Read { get; set; }

        public string TLD_Unit_Of_Measure { get; set; }

        public int? TLD_Position { get; set; }

        public System.DateTime? TLD_Dt_Update { get; set; }

        
    }
}
