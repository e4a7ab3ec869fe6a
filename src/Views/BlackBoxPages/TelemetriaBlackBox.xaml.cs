/*
 * Hosts the black-box telemetry screen: it binds a view model built from the given serial number
 * and lite flag, relays app-wide stop and start messages to that view model, and on a confirmed
 * exit stops telemetry and swaps the main page for the login page.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace Zennelix.Views.BlackBoxPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TelemetriaBlackBox : ContentPage
    {
        public TelemetriaBlackBox(int BBoxMatricola, bool isLite = false)
        {
            InitializeComponent();

            // App sends its sleep and resume as StopTelemetry and StartTelemetry from an Object;
            // this page re-sends them as TelemetriaBlackBox messages, which the view model hears.
            MessagingCenter.Subscribe<Object>(this, "StopTelemetry", (sender) =>
            {
                sleep();
            });

            MessagingCenter.Subscribe<Object>(this, "StartTelemetry", (sender) =>
            {
                resume();
            });

            BindingContext = new ViewModels.TelemetriaBlackBoxViewModel(BBoxMatricola, isLite);
        }

        private void sleep()
        {
            // MessagingCenter matches on the sender type, so sending as TelemetriaBlackBox keeps
            // this page's own Object subscription from hearing the message again and looping.
            MessagingCenter.Send<TelemetriaBlackBox>(this, "StopTelemetry");
        }

        private void resume()
        {
            MessagingCenter.Send<TelemetriaBlackBox>(this, "StartTelemetry");
        }

        private async void confirmAsyncExit()
        {
            if (await DisplayAlert(Models.LOC_Localizations.getLabel("attenzioneString"), Models.LOC_Localizations.getLabel("sicuroDiVolerUscireString"), Models.LOC_Localizations.getLabel("Si"), Models.LOC_Localizations.getLabel("No")))
            {
                // Stop goes out before MainPage is replaced, so the view model halts telemetry
                // while this page is still current.
                MessagingCenter.Send<TelemetriaBlackBox>(this, "StopTelemetry");
                Xamarin.Forms.Application.Current.MainPage = new LoginUser();
            }
        }
    }
}
