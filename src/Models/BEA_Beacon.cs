/*
 * Describes beacons placed on site maps and the pin entries built from them. A BeaconMapClass
 * pairs one beacon with a description, a count and a marker, and the marker's type picks the pin
 * image.
 */
using Zennelix.Interface;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Zennelix.Models
{
    public class BeaconMapClass
    {
        public BEA_Beacon Bea { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// WorkspacePositioningPageViewModel.refreshPins compares this value with its previous one,
        /// so a change in it alone is enough to redraw the pins.
        /// </summary>
        public int MccCount { get; set; }
        public BeaconMarkerClass Marker { get; set; }

        /// <summary>
        /// Reads Marker.MarkerType, so Marker must be set. Any type other than the three listed
        /// gets the same image as Lavasciuga.
        /// </summary>
        public string Icon
        {
            get {
                switch (Marker.MarkerType)
                {
                    case BeaconMarkerType.Lavasciuga:
                        return "mapMarker0.png";
                    case BeaconMarkerType.Spazzatrice:
                        return "mapMarker1.png";
                    case BeaconMarkerType.LavasciugaSpazzatrice:
                        return "mapMarker2.png";
                    default:
                        return "mapMarker0.png";
                }
            }
        }
    }

    public class BeaconMarkerClass
    {
        public BeaconMarkerType MarkerType { get; set; }
        public string MarkerFileName { get; set; }
        public int MarkerHeight { get; set; }
        public int MarkerWidth { get; set; }
    }

    public class BEA_Beacon
    {
        public int BEA_Id { get; set; }
        /// <summary>
        /// The workspace view model matches this value against a map's CMA_CMI_Id, not its CMA_Id,
        /// when it groups beacons by map.
        /// </summary>
        public int BEA_CMA_Id { get; set; }
        public string BEA_Description { get; set; }
        public byte[] BEA_NamespaceId { get; set; }
        public byte[] BEA_InstanceId { get; set; }
        public double BEA_Perc_X { get; set; }
        public double BEA_Perc_Y { get; set; }

        public virtual Models.CMA_CantiereMappe BEA_CMA{ get; set; }
    }
}
