/*
 * Holds one work record: an area, an elapsed interval, a start time and a card-reader number.
 */
using Newtonsoft.Json;
using System;

namespace Zennelix.Models
{
    public class INT_Interventi
    {
        public double areaMq { get; set; }
        public TimeSpan interval { get; set; }
        public DateTime dateStart { get; set; }
        public int cardReader { get; set; }
    }
}
