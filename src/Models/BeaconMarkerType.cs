/*
 * Enumerates three beacon marker kinds, valued 0 to 2 by default.
 */
namespace Zennelix.Models
{
    public enum BeaconMarkerType
    {
        Lavasciuga,
        Spazzatrice,
        LavasciugaSpazzatrice
    }
}
