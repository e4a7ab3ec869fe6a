/*
 * Shows a Xamarin.Forms page whose XAML bindings read from a view model built from the given
 * machine and model.
 */
using Zennelix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Zennelix.Models;

namespace Zennelix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LocationAndCommandPage : ContentPage
    {
        LocationAndCommandViewModel vm;
        public LocationAndCommandPage(MCC_RGL_Machines machine, MDL_Modelli modello)
        {
            vm = new LocationAndCommandViewModel(machine, modello);
            // Set before InitializeComponent, so XAML bindings find this view model as soon as
            // they are created.
            BindingContext = vm;
            InitializeComponent();
        }
    }
}
