/*
 * Editor subclass with no added behavior; its constructor only calls the base.
 */
using Xamarin.Forms;


namespace Zennelix.CustomControls
{
    public class MyEditor:Editor
    {
        public MyEditor() : base()
        {
        }
    }
}
