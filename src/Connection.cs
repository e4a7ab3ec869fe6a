/*
 * Holds the static base API address, which App replaces from config.json at startup.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using System.Net.Http;
using System.Web;
using System.Net.Mime;

using Plugin.Connectivity;

namespace Zennelix
{
    public class Connection
    {

        public Connection()
        {
        }

        public static string urlAPI = "http://fleetapi.example"; 

    }
}
