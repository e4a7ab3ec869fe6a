using Zennelix.Models;
using Zennelix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zennelix.Views.BravaTecPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TelemetriaPage : ContentPage
    {
        public TelemetriaPage(string fromPage, MCC_RGL_Machines machine, MDL_Modelli modello)
        {
            InitializeComponent();
            // Every binding in the XAML, including the carousel pages and the three bottom
            // buttons, resolves against this view model.
            BindingContext = new TelemetriaPageViewModel(machine,modello);
        }
    }
}
