/*
 * Holds configuration values as settable properties with no logic. Only applicationGCMArn has an
 * initial value, the empty string; the rest start at their type defaults.
 */
using Zennelix.Interface;
using Zennelix.Models;
using Xamarin.Forms;

namespace Zennelix.Configuration
{
    public class AppConfig
    {
        public double version { get; set; }
        public string applicationGCMArn { get; set; } = "";

        public bool googleAPIEnable { get; set; }
        public bool isCommercial { get; set; }
        public string type { get; set; }
        public string connectionUrl { get; set; }

        public string title { get; set; }

    }
}
