/*
 * Row describing an operator: an id, a card reader number, first and last name, a user id, a
 * nickname and a colour.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using SQLite;

namespace Zennelix.Models
{
    public class OPR_Operator
    {
        public OPR_Operator()
        {
        }
        public int OPR_Id { get; set; }
        /// <summary>
        /// The card reader and colour values are stored as integers.
        /// </summary>
        public int OPR_Card_Reader { get; set; }
        public string OPR_Nome { get; set; }
        public string OPR_Cognome { get; set; }
        public int OPR_USR_Id { get; set; }
        public string OPR_Nickname { get; set; }
        public int OPR_Color { get; set; }
    }
}
