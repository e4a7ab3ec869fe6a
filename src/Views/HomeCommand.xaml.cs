/*
 * Reusable view whose bindings resolve against a new HomeCommandViewModel, created per instance
 * after the XAML controls load.
 */
using Zennelix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zennelix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeCommand : ContentView
    {
        public HomeCommand()
        {
            InitializeComponent();

            BindingContext = new HomeCommandViewModel();
        }
        
    }
}
