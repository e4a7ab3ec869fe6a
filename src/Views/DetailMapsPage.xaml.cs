/*
 * Shows one machine's last reported position on a map inside a modal page. The constructor sets
 * the title and back-arrow tap, then starts getCoordinates without awaiting it. That method
 * fetches the current location for the machine's serial number, builds a new Map centred there
 * with one pin and adds it to stackMap. When no coordinates come back, it alerts and closes the
 * page instead. Tapping the pin's info window passes its coordinates to the platform maps app
 * through Pin_Clicked1.
 */
using Zennelix.Models;
using System;
using System.Collections.Generic;
using System.Net;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;

namespace Zennelix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DetailMapsPage : GenericPage
    {

        // Lista degli utenti 
        List<AUS_Users> USR_User_ReturnList = new List<AUS_Users>();
        // Lista delle posizioni RGL (API)
        List<RGL_Locations> RGL_Locations = new List<RGL_Locations>();
        // Lista delle macchine RGL (API)
        List<MCC_RGL_Machines> MCC_RGL_Machines = new List<MCC_RGL_Machines>();

        /// <summary>
        /// Placeholder so the visibility toggles at the start of getCoordinates have an object; it
        /// is replaced once coordinates arrive and is not itself added to the layout.
        /// </summary>
        Map map = new Map();

        public DetailMapsPage(MCC_RGL_Machines machine, MDL_Modelli modello)
        {
            InitializeComponent();
            titlePage.Text = LOC_Localizations.getLabel("Maps");
            backArrow.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => { Navigation.PopModalAsync(); }),
                NumberOfTapsRequired = 1
            });

            // getCoordinates is async void, so only exceptions thrown before its first await reach
            // this catch; later failures are handled inside that method.
            try
            {
                getCoordinates(machine, modello);
            }
            catch
            {
                Xamarin.Forms.MessagingCenter.Send<object>(this, "GoToMaps");
            }
        }

        /// <summary>
        /// Loading shows and the map hides until the outcome is known; if MCC_Numero_Serie_MS is
        /// null only the labels are filled and the loading indicator stays visible.
        /// </summary>
        private async void getCoordinates(MCC_RGL_Machines tmpMachine, MDL_Modelli modello)
        {
            map.IsVisible = false;
            loading.IsVisible = true;
            try
            {
                loading.IsVisible = true;
                serialMatricolaName.Text = tmpMachine.NumeroSerieAlias;
                modelName.Text = modello.Alias;
                if (tmpMachine.MCC_Numero_Serie_MS != null)
                {
                    var job = await API.Instance.GetLocationsCurrents(tmpMachine.MCC_Numero_Serie_MS.Value);
                    // Both coordinates must be present; if either is null the alert-and-close
                    // branch runs.
                    if (job.RGL_Latitudine != null && job.RGL_Longitudine != null)
                    {
                        //definisco che esiste almeno un valore di latitudine per poter
                        //utilizzare la mappa per la geolocalizzazione
                        DataFile.Instance.GeoLocOn = true;

                        // Centred on the machine with a 50-mile radius and sized to the main
                        // page's height and width at this moment.
                        map = new Map(
                            MapSpan.FromCenterAndRadius(
                                new Position((double)job.RGL_Latitudine, (double)job.RGL_Longitudine), Distance.FromMiles(50)))
                        {
                            // The user's own position is drawn only when device geolocation is
                            // enabled.
                            IsShowingUser = Plugin.Geolocator.CrossGeolocator.Current.IsGeolocationEnabled,
                            HeightRequest = Xamarin.Forms.Application.Current.MainPage.Height,
                            WidthRequest = Xamarin.Forms.Application.Current.MainPage.Width,
                            VerticalOptions = LayoutOptions.FillAndExpand
                        };

                        map.AutomationId = "machineMap";

                        Pin pin = new Xamarin.Forms.Maps.Pin
                        {
                            Type = PinType.Place,
                            Position = new Position((Double)job.RGL_Latitudine, (Double)job.RGL_Longitudine),
                            Label = LOC_Localizations.getLabel("goTowards") + " " + tmpMachine.NumeroSerieAlias,
                            Address = "LAT: " + job.RGL_Latitudine.ToString() + " - LON: " + job.RGL_Longitudine.ToString()
                        };

                        // Pin_Clicked1 receives this pin as sender and reads its Position.
                        pin.InfoWindowClicked += Pin_Clicked1;


                        map.Pins.Add(pin);

                        var mapStack = new StackLayout { Spacing = 0 };
                        mapStack.Children.Add(map);

                        try
                        {
                            this.stackMap.Children.Add(mapStack);
                        }
                        catch (Exception e)
                        {
                            throw e;
                        }

                        loading.IsVisible = false;
                        map.IsVisible = true;
                    }
                    else
                    {
                        await DisplayAlert(LOC_Localizations.getLabel("attenzioneString"),
                        LOC_Localizations.getLabel("machineNeverConnected"), LOC_Localizations.getLabel("OK"));
                        loading.IsVisible = false;
                        map.IsVisible = true;
                        await Navigation.PopModalAsync();
                    }
                }


            }
            catch (NullReferenceException ex)
            {
                // Reached for instance when job is null, giving the same never-connected alert and
                // page close as missing coordinates.
                await DisplayAlert(LOC_Localizations.getLabel("attenzioneString"),
                LOC_Localizations.getLabel("machineNeverConnected"), LOC_Localizations.getLabel("OK"));
                loading.IsVisible = false;
                map.IsVisible = true;
                await Navigation.PopModalAsync();
            }
            catch (Exception ex)
            {
                // Other errors only show the message; the page stays open and the loading
                // indicator stays visible.
                await DisplayAlert(LOC_Localizations.getLabel("attenzioneString"),
                    "Error.:" + ex.Message, LOC_Localizations.getLabel("OK"));
            }

        }

        private void Pin_Clicked1(object sender, EventArgs e)
        {
            var pin = sender as Pin;
            string location;
            // ToString follows the current culture, so commas become dots: latitude 45,12 and
            // longitude 9,34 give "45.12,9.34".
            location = (pin.Position.Latitude.ToString()).Replace(',', '.') + ','
                + (pin.Position.Longitude.ToString()).Replace(',', '.');
            // Only iOS and Android are handled, so on other platforms the tap does nothing;
            // Launcher.OpenAsync is started without awaiting.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    // Apple Maps web URL with the URL-encoded coordinates as the query.
                    Launcher.OpenAsync(new Uri(string.Format("http://maps.apple.com/?q={0}", WebUtility.UrlEncode(location))));
                    break;
                case Device.Android:
                    // geo: URI whose 0,0 centre is overridden by the coordinate query.
                    Launcher.OpenAsync(new Uri(string.Format("geo:0,0?q={0}", WebUtility.UrlEncode(location))));
                    break;
            }
        }
    }
}
