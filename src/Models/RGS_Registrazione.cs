/*
 * Pairs a timestamp and machine serial with three int fields and an OPR_Operator reference. The
 * class has no logic.
 */
using System;

namespace Zennelix.Models
{
    public class RGS_Registrazione
    {
        public int RGS_Id { get; set; }

        public DateTime RGS_DateTime { get; set; }

        public int RGS_MCC_Numero_Serie_MS { get; set; }

        public int RGS_Stato { get; set; }

        public int RGS_Stato2 { get; set; }

        public int RGS_Card_Reader { get; set; }

        /// <summary>
        /// This reference defaults to null until a caller sets it, so callers must check it before
        /// dereferencing.
        /// </summary>
        public OPR_Operator Operatore { get; set; } 
    }
}
