/*
 * Configures one flag check. TLF_Flag names which byte to test, TLF_Byte_To_Check gives the
 * hexadecimal mask, and TLF_App_Key names the result.
 */
using System;

namespace Zennelix.Models
{
    public class TLF_TelemetriaFlag
    {
        
        public int TLF_Id { get; set; }

        public int TLF_Tfc_Id { get; set; }

        public string TLF_App_Key { get; set; }

        public string TLF_Port_Res { get; set; }

        /// <summary>
        /// Only "F1" to "F7" are matched by getListTelemetriaModel. Any other value yields false.
        /// </summary>
        public string TLF_Flag { get; set; }

        /// <summary>
        /// The value is parsed as base 16. For example, "0C" becomes 12.
        /// </summary>
        public string TLF_Byte_To_Check { get; set; }

        public DateTime TLF_Dt_Update { get; set; }
        
    }
}
