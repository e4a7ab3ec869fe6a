/*
 * Holder for a single integer count.
 */
using Xamarin.Forms;

namespace Zennelix.Models
{
    public class MDL_Count
    {
        public MDL_Count()
        {
        }

        public int Count { get; set; }
    }
}
