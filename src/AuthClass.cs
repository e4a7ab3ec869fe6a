/*
 * Holds a username and password pair, set together by the constructor.
 */
namespace Zennelix
{
    public class AuthClass
    {
        public string username { get; set; }
        public string password { get; set; }

        public AuthClass(string username, string password)
        {
            this.password = password;
            this.username = username;
        }
    }
}
