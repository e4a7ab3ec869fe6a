// Stand-in for the Plugin.Geolocator package: the GPS fix is the position the phone stand-in last gave.
using System;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator.Abstractions
{
    public class Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
    }
}

namespace Plugin.Geolocator
{
    public class CrossGeolocator
    {
        public static CrossGeolocator Current { get; } = new CrossGeolocator();

        static Position position = new Position(45.0, 9.0);

        /// <summary>Hook for the phone stand-in: where the phone is now.</summary>
        public static void SetPosition(double latitude, double longitude) => position = new Position(latitude, longitude);

        /// <summary>Metres.</summary>
        public double DesiredAccuracy { get; set; }

        public bool IsGeolocationEnabled => true;
        public bool IsGeolocationAvailable => true;

        public Task<Position> GetPositionAsync(TimeSpan timeout) => Task.FromResult(position);
    }
}
