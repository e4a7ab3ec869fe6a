// Stand-in for the Xamarin.Forms.Maps package: a map view that holds its pins and visible region (no tiles are drawn).
using System;
using System.Collections.ObjectModel;

namespace Xamarin.Forms.Maps
{
    public struct Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
    }

    public struct Distance
    {
        const double MetersPerMile = 1609.344;

        public Distance(double meters) { Meters = meters; }

        public double Meters { get; }

        public static Distance FromMiles(double miles) => new Distance(miles * MetersPerMile);
    }

    public sealed class MapSpan
    {
        MapSpan(Position center, Distance radius)
        {
            Center = center;
            Radius = radius;
        }

        public Position Center { get; }
        public Distance Radius { get; }

        public static MapSpan FromCenterAndRadius(Position center, Distance radius) => new MapSpan(center, radius);
    }

    public enum PinType { Place }

    public class PinClickedEventArgs : EventArgs
    {
    }

    public class Pin : Element
    {
        public PinType Type { get; set; }
        public Position Position { get; set; }
        public string Label { get; set; }
        public string Address { get; set; }

        public event EventHandler<PinClickedEventArgs> InfoWindowClicked;

        /// <summary>Hook for the phone stand-in: the user taps the pin's info window.</summary>
        public void RaiseInfoWindowClicked() => InfoWindowClicked?.Invoke(this, new PinClickedEventArgs());
    }

    public class Map : View
    {
        public Map() { }

        public Map(MapSpan region) { VisibleRegion = region; }

        public bool IsShowingUser { get; set; }

        public ObservableCollection<Pin> Pins { get; } = new ObservableCollection<Pin>();

        public MapSpan VisibleRegion { get; }
    }
}
