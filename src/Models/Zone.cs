/*
 * Plain shape of a zone with a type string, a name, an index, bounds and a list of path points.
 */
using System.Collections.Generic;

namespace Zennelix.Models
{
    public class Zone
    {
        public string type { get; set; }
        public string name { get; set; }
        public int index { get; set; }
        public Bounds bounds { get; set; }
        public List<Point> paths { get; set; }
    }
}
