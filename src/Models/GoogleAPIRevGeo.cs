/*
 * Mirrors the JSON of a Google Geocoding API response. Its lower-case and snake_case property
 * names match the JSON keys, so a deserializer fills them without attributes.
 */
using System.Collections.Generic;

namespace Zennelix.Models
{
    public class GoogleAPIRevGeo
    {
        public List<GoogleApiRevGeoRes> results { get; set; }
    }

    /// <summary>
    /// Describes one candidate address, with its parts, its formatted text, its place id and its
    /// geometry.
    /// </summary>
    public class GoogleApiRevGeoRes
    {
        public List<GoogleApiRevGeoAdd> address_components { get; set; }

        public string formatted_address { get; set; }

        public string place_id { get; set; }

        public List<string> types { get; set; }

        public GoogleApiRevGeoGeom geometry { get; set; }
    }

    public class GoogleApiRevGeoAdd
    {
        public string long_name { get; set; }

        public string short_name { get; set; }

        public List<string> types { get; set; }
    }

    public class GoogleApiRevGeoGeom
    {
        public GoogleApiRevGeoLoc location { get; set; }
        public GoogleApiRevGeoView viewport { get; set; }

        /// <summary>
        /// The type fields are kept as raw strings rather than enums, so values the model does not
        /// list still deserialize.
        /// </summary>
        public string location_type { get; set; }

        public List<string> types { get; set; }
    }

    public class GoogleApiRevGeoLoc
    {
        /// <summary>
        /// These are latitude and longitude in degrees, as the service writes them.
        /// </summary>
        public double lat { get; set; }
        public double lng { get; set; }
    }
    public class GoogleApiRevGeoView
    {
        public GoogleApiRevGeoLoc northeast { get; set; }
        public GoogleApiRevGeoLoc southwest { get; set; }
    }
}
