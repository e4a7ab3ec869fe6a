/*
 * Carries an id, a version string and a boolean flag.
 */
namespace Zennelix.Models
{
    public class RVS_Versioni
    {
        public int RVS_Id { get; set; }
        public string RVS_Version { get; set; }
        public bool itTest { get; set; }
        
    }
}
