/*
 * Wraps a single token string in a settable property.
 */
using Newtonsoft.Json.Linq;

namespace Zennelix
{
    public class Token
    {
        public string token { get; set; }
        
    }
}
