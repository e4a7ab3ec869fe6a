/*
 * Base page for the app's screens. When constructed, it picks a colour palette from the brand in
 * App.typeApp and exposes it as properties. The page becomes its own binding context, so markup
 * can bind to these colours by name. A derived page that assigns another BindingContext makes
 * those bindings look up the same names on the new object instead. It also offers a localized
 * alert helper and forces a garbage collection whenever a page disappears.
 */
using System;
using Xamarin.Forms;
using Plugin.Connectivity;
using Zennelix.Models;
using Xamarin.Essentials;

namespace Zennelix.Views
{
    public class GenericPage : ContentPage
    {
        // COLORI NECESSARI

        public Color ColorBackground { get; set; }
        public Color ColorTesto { get; set; }
        public Color ColorButton { get; set; }
        public Color ColorBackgroundSopra { get; set; }
        public Color ColorSecondPart { get; set; }
        public Color ColorBack { get; set; }
        public Color ColorSemiTrasp { get; set; }
        public Color ColorDescrizione { get; set; }
        public Color ColorLoginDown { get; set; }
        public Color ColorTestoGrey { get; set; }
        public Color ColorSuperTitle { get; set; }

       

        public GenericPage()
        {
            // An unmatched brand leaves every colour at its default value. Zennelix and Telvolor
            // share the dark theme.
            switch (Zennelix.App.typeApp)
            {
                case Constants.AppType.Zennelix:
                case Constants.AppType.Telvolor:
                    ColorBackground = Color.FromHex("#000000");
                    ColorTesto = Color.FromHex("#FFFFFF");
                    ColorButton = Color.FromHex("#1D8FCE");
                    ColorBackgroundSopra = Color.FromHex("#1D2328");
                    ColorSecondPart = Color.FromHex("#000000");
                    ColorBack = Color.FromHex("#FFFFFF");
                    ColorDescrizione = Color.FromHex("#B8B8B8");
                    ColorSemiTrasp = Color.FromHex("#253039");
                    ColorLoginDown = Color.FromHex("#000000");
                    ColorTestoGrey = Color.FromHex("#787878");
                    ColorSuperTitle = Color.FromHex("#1D8FCE");
                    break;
                // Light palette: white backgrounds with red text and buttons, and dark slate for
                // the secondary areas.
                case Constants.AppType.Drarevex:
                    ColorBackground = Color.FromHex("#FFFFFF");
                    ColorTesto = Color.FromHex("#E40000");
                    ColorButton = Color.FromHex("#E40000");
                    ColorBackgroundSopra = Color.FromHex("#FFFFFF");
                    ColorSecondPart = Color.FromHex("#303E48");
                    ColorBack = Color.FromHex("#303E48");
                    ColorDescrizione = Color.FromHex("#253039");
                    ColorSemiTrasp = Color.FromHex("#B8B8B8");
                    ColorLoginDown = Color.FromHex("#26323A");
                    ColorTestoGrey = Color.FromHex("#787878");
                    ColorSuperTitle = Color.FromHex("#303E48");
                    break;
            }
            // Done after the switch so that bindings read the palette values already set.
            this.BindingContext = this;
           
        }

     

        /// <summary>
        /// Being async void, it returns at the first await, so the caller continues while the alert
        /// is still open and cannot wait for it to close.
        /// </summary>
        protected async void showMessage(string message)
        {
            await DisplayAlert(LOC_Localizations.getLabel("attenzioneString"), message, LOC_Localizations.getLabel("OK"));

            return;
        }


        protected override void OnAppearing() {

            base.OnAppearing();

           
        }


        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Runs a blocking full collection on every disappearance, including when another page
            // is pushed on top.
            System.GC.Collect();
        }
    }
}
