/*
 * Holds one claim as a pair of type and value strings.
 */
namespace Zennelix.Models
{
    public class ClaimClass
    {
        public string type { get; set; }
        public string value { get; set; }
    }
}
