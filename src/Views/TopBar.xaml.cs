/*
 * Code-behind for a reusable Xamarin.Forms view whose layout is defined in XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zennelix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TopBar : ContentView
    {
        public TopBar()
        {
            // Builds the XAML-declared elements, so named children exist only after this runs.
            InitializeComponent();
        }
    }
}
