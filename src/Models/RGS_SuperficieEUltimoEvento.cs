/*
 * Pairs a double area value with a TimeSpan duration; both default to zero.
 */
using System;
namespace Zennelix.Models
{
    public class RGS_SuperficieEUltimoEvento
    {
        public double metriQuadriUltimoIntervento { get; set; }
        public TimeSpan ultimoIntervento { get; set; }
    }
}
