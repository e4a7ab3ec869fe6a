/*
 * Page whose bindings show alarm data for one machine and model, supplied by an AlarmsViewModel.
 */
using Zennelix.Models;
using Zennelix.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zennelix.Views.BravaTecPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AlarmsPage : ContentPage
    {
        public AlarmsPage(MCC_RGL_Machines machine, MDL_Modelli modello)
        {
            // Set before InitializeComponent, so the elements the XAML builds inherit this
            // context.
            BindingContext = new AlarmsViewModel(machine, modello, API.Instance);
            InitializeComponent();
        }
    }
}
