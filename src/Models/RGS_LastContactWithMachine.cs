/*
 * Carries an id, a timestamp and an int named diffvalue, with no behaviour.
 */
using System;

namespace Zennelix.Models
{
    public class RGS_LastContactWithMachine
    {
        /// <summary>
        /// The id is a long here, while RGS_Registrazione uses an int RGS_Id.
        /// </summary>
        public long RGS_Id { get; set; }

        public DateTime RGS_DateTime { get; set; }

        public int diffvalue { get; set; }

    }
}
