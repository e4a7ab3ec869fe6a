/*
 * Two Entry subclasses with no added behavior; they differ only by type.
 */
using Xamarin.Forms;


namespace Zennelix.CustomControls
{
    public class MyEntry:Entry
    {
        public MyEntry() : base()
        {
        }
    }
    public class MyEntryPassword : Entry
    {
        public MyEntryPassword() : base()
        {
        }
    }
}
