/*
 * Description of a workspace map: a png string, a description, and a pixel height and width.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using SQLite;

namespace Zennelix.Models
{
    public class MAP_Workspace
    {
        public MAP_Workspace() {}

        public string png { get; set; }

        public string description { get; set; }

        public int height{ get; set; }

        public int width { get; set; }

        /// <summary>
        /// Returns the same instance, so a binding can reach the object through a Map property.
        /// </summary>
        public MAP_Workspace Map => this;
    }
}
