using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.CommunityToolkit.Extensions;

namespace Zennelix.Views.BlackBoxPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TelemetriaBlackBox : ContentPage
    {
        public TelemetriaBlackBox(int BBoxMatricola, bool isLite = false)
        {
            InitializeComponent();

            // App lifecycle events arrive as App messages and are re-sent as StopTelemetry and
            // StartTelemetry from this page. Whoever handles the stream listens for those.
            MessagingCenter.Subscribe<App>(this, "SleepingApp", (sender) =>
            {
                sleep();
            });

            MessagingCenter.Subscribe<App>(this, "ResumeApp", (sender) =>
            {
                resume();
            });

            // isLite is passed through to the view model unchanged.
            BindingContext = new ViewModels.TelemetriaBlackBoxViewModel(BBoxMatricola, isLite);
        }

        private void sleep()
        {
            MessagingCenter.Send<TelemetriaBlackBox>(this, "StopTelemetry");
        }

        private void resume()
        {
            MessagingCenter.Send<TelemetriaBlackBox>(this, "StartTelemetry");
        }

        private async void confirmAsyncExit()
        {
            // Only a "yes" answer exits. Declining leaves the page and the stream as they are.
            if (await DisplayAlert(Models.LOC_Localizations.getLabel("attenzioneString"), Models.LOC_Localizations.getLabel("sicuroDiVolerUscireString"), Models.LOC_Localizations.getLabel("Si"), Models.LOC_Localizations.getLabel("No")))
            {
                // Stop the stream before swapping the main page, since leaving the page does not
                // itself send StopTelemetry.
                MessagingCenter.Send<TelemetriaBlackBox>(this, "StopTelemetry");
                Xamarin.Forms.Application.Current.MainPage = new LoginUser();
            }
        }
    }
}
