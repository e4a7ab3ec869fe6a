// Stand-in for the Xamarin.Forms.Maps package: a map view that holds its pins (no tiles or region are drawn).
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
        public static Distance FromMiles(double miles) => new Distance();
    }

    public sealed class MapSpan
    {
        public static MapSpan FromCenterAndRadius(Position center, Distance radius) => new MapSpan();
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

        public Map(MapSpan region) { }

        public bool IsShowingUser { get; set; }

        public ObservableCollection<Pin> Pins { get; } = new ObservableCollection<Pin>();
    }
}
