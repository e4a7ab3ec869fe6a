/*
 * Shows a site on a map with one pin at its current location and lets the user open that point in
 * the device's maps app. The constructor fills the header, wires the back arrow to close the modal
 * page and starts getCoordinates. That method fetches the site's latest location from the API,
 * builds a new map centred on it and adds it to stackMap, or shows an alert when no coordinates
 * exist. Tapping the pin's info window runs Pin_Clicked, which turns the pin position into an
 * Apple Maps query on iOS or a geo URI on Android.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Zennelix.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;
using Map = Xamarin.Forms.Maps.Map;
using Pin = Xamarin.Forms.Maps.Pin;

namespace Zennelix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DetailMapsPageCantieri : GenericPage
    {
        public DetailMapsPageCantieri(double latitude, double longitude, CAN_Cantiere cant)
        {
            InitializeComponent();
            titlePage.Text = LOC_Localizations.getLabel("Maps");
            backArrow.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Xamarin.Forms.Command(() => Navigation.PopModalAsync()),
                NumberOfTapsRequired = 1
            });
            cantiere = cant;
            workspaceName.Text = cant.CAN_Nome;
            // getCoordinates is async void, so this catch only sees exceptions thrown before its
            // first await; later ones are caught inside it and shown as an alert.
            try
            {
                getCoordinates();
            }
            catch
            {
                MessagingCenter.Send<object>(this, "GoToMaps");
            }

            latDevice = latitude;
            lonDevice = longitude;
            // The pin label built in getCoordinates reads posizionePopup only after the API call
            // has been awaited, so it relies on this assignment having run by then.
            posizionePopup = cant.CAN_Nome;
        }

        private string posizionePopup;
        private CAN_Cantiere cantiere;
        private double latDevice;
        private double lonDevice;
        private List<AUS_Users> USR_User_ReturnList = new List<AUS_Users>();
        private List<RGL_Locations> RGL_Locations= new List<RGL_Locations>();
        private List<MCC_RGL_Machines> MCC_RGL_Machines = new List<MCC_RGL_Machines>();
        private Map map = new Map();

        private async void getCoordinates()
        {

            map.IsVisible = false;
            loading.IsVisible = true;

            try
            {
                // A failure in the ID conversion or in the API call falls through to the outer
                // catch, which shows the exception message in an alert.
                var rGL_Locations = await API.Instance.GetLocationsCurrentsCantiere(Convert.ToInt32(cantiere.CAN_ID));

                // Both coordinates are nullable. If either is missing, the site has no known
                // position, and the never-connected alert is shown instead of a pin.
                if (rGL_Locations.RGL_Latitudine != null && rGL_Locations.RGL_Longitudine != null)
                {
                    DataFile.Instance.GeoLocOn = true;
                    // The view is centred on the site with a 50-mile radius and sized to the main
                    // page, because this map is built in code rather than taken from XAML.
                    var newMap = new Map(MapSpan.FromCenterAndRadius(new Xamarin.Forms.Maps.Position((double)rGL_Locations.RGL_Latitudine, (double)rGL_Locations.RGL_Longitudine), Distance.FromMiles(50)))
                    {
                        // The user's own position is drawn only while the geolocation plugin
                        // reports that location is enabled.
                        IsShowingUser = Plugin.Geolocator.CrossGeolocator.Current.IsGeolocationEnabled,
                        HeightRequest = Xamarin.Forms.Application.Current.MainPage.Height,
                        WidthRequest = Xamarin.Forms.Application.Current.MainPage.Width,
                        VerticalOptions = LayoutOptions.FillAndExpand

                    };
                    // From here the field refers to the map that is actually shown, so the
                    // visibility changes below act on it and not on the map the field started
                    // with.
                    this.map = newMap;
                    map.AutomationId = "machineMap";
                    var pin = new Pin
                    {
                        Type = PinType.Place,
                        Position = new Xamarin.Forms.Maps.Position((double)rGL_Locations.RGL_Latitudine, (double)rGL_Locations.RGL_Longitudine),
                        Label = LOC_Localizations.getLabel("goTowards") + " " + posizionePopup,
                        Address = "LAT: " + rGL_Locations.RGL_Latitudine.ToString() + " - LON: " + rGL_Locations.RGL_Longitudine.ToString()
                    };
                    // The maps app opens only from the pin's info window, not from a tap elsewhere
                    // on the map.
                    pin.InfoWindowClicked += Pin_Clicked;
                    map.Pins.Add(pin);
                    StackLayout stack = new StackLayout { Spacing = 0 };
                    stack.Children.Add(map);
                    try
                    {
                        stackMap.Children.Add(stack);
                    }
                    catch (Exception s)
                    {
                        throw s;
                    }

                    loading.IsVisible = false;
                    map.IsVisible = true;
                }
                else
                {
                    await DisplayAlert(LOC_Localizations.getLabel("attenzioneString"), LOC_Localizations.getLabel("machineNeverConnected"), LOC_Localizations.getLabel("OK"));
                    loading.IsVisible = false;
                    map.IsVisible = true;
                }

            }catch(Exception s)
            {
                await DisplayAlert(LOC_Localizations.getLabel("attenzioneString"), "Error.:" + s.Message, LOC_Localizations.getLabel("OK"));

            }
            
            
        }
        void Pin_Clicked(object sender, EventArgs e)
        {
            Pin pin = sender as Pin;
            // The maps app gets the pin's coordinates as "lat,lon", with dots as decimal
            // separators whatever the culture, as on the machine map.
            string location = (pin.Position.Latitude.ToString()).Replace(',', '.') + ','
                + (pin.Position.Longitude.ToString()).Replace(',', '.');
            // Only iOS and Android open a maps app; on any other platform the tap does nothing.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    // UrlEncode turns the separating comma into %2C, so 45.1,9.2 is sent as
                    // 45.1%2C9.2.
                    Launcher.OpenAsync(new Uri(string.Format("http://maps.apple.com/?q={0}", WebUtility.UrlEncode(location))));
                    break;
                case Device.Android:
                    // With geo:0,0, Android places the marker at the point given by the q text.
                    Launcher.OpenAsync(new Uri(string.Format("geo:0,0?q={0}", WebUtility.UrlEncode(location))));
                    break;
            }
        }
    }
}
