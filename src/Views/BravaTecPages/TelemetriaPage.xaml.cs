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

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Once the page is left its telemetry is stopped and its timer disposed, so App's
            // sleep/resume and a later logout must no longer reach its view model.
            MessagingCenter.Unsubscribe<object>(BindingContext, "StopTelemetry");
            MessagingCenter.Unsubscribe<object>(BindingContext, "StartTelemetry");
            MessagingCenter.Unsubscribe<LogoutCommandViewModel>(BindingContext, "Logout");
        }
    }
}
