/*
 * Carries the old and new passwords together, both set by the constructor.
 */
namespace Zennelix
{
    public class changePwd
    {
        public string oldPwd { get; set; }
        public string newPwd { get; set; }

        public changePwd(string oldPwd, string newPwd)
        {
            this.oldPwd = oldPwd;
            this.newPwd = newPwd;
        }
    }
}
