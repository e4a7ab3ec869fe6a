/*
 * Loads the settings page's compiled XAML layout, then binds the page to its own view model.
 */
using Zennelix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zennelix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : GenericPage
    {
        public SettingsPage()
        {
            InitializeComponent();
            // Each page instance gets a new view model, so no binding state is shared between
            // instances.
            BindingContext = new SettingsPageViewModel();
        }
    }
}
