/*
 * Holds a token, an app string and a user id as public fields.
 */
namespace Zennelix.Models
{
    public class PlatformInfo
    {
        public PlatformInfo(){}
        public string token;
        public string appArn;
        public int userId;
    }
}
