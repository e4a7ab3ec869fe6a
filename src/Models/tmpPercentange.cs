/*
 * Holds an int, a double and an int, with no logic.
 */
namespace Zennelix.Models
{
    public class tmpPercentange
    {
        public tmpPercentange()
        {
        }

        public int cardReader { get; set; }
        public double percentage { get; set; }
        public int nInt { get; set; }
    }
}
