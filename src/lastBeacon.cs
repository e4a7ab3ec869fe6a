/*
 * Groups a BEA_Beacon with a description and an mccCount integer.
 */
namespace Zennelix
{
    public class lastBeacon
    {
        public Models.BEA_Beacon bea { get; set; }
        public string description { get; set; }
        public int mccCount { get; set; }
    }
}
