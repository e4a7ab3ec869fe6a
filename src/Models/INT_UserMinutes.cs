/*
 * Plain data holder that pairs a nickname with a count of minutes and an integer status.
 */
namespace Zennelix.Models
{
    public class INT_UserMinutes
    {
        public INT_UserMinutes()
        {
        }

        public string nickName { get; set; }

        public int minutes { get; set; }

        public int status { get; set; }
    }
}
