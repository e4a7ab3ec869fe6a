/*
 * Holds the four edge coordinates of an area as plain doubles.
 */
namespace Zennelix.Models
{
    public class Bounds
    {
        public double north { get; set; }
        public double south { get; set; }
        public double east { get; set; }
        public double west { get; set; }
    }
}
