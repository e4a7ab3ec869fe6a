/*
 * Builds a page bound to a view model created from an optional serial number.
 */
using Zennelix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zennelix.Views.BravaTecPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainteinancePage : ContentPage
    {
        public MainteinancePage(string serialNumber = null)
        {
            // Assigned before InitializeComponent, so XAML bindings start with this view model.
            BindingContext = new MainteinanceViewModel(serialNumber);
            InitializeComponent();
        }
    }
}
