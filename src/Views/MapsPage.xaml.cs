/*
 * Builds the map page: it reads the device position when geolocation is on, loads machine
 * locations from the cache in DataFile.Instance or from the API, and drops one pin per located
 * machine on a new Xamarin.Forms map. The constructor starts getCoordinates, which runs the whole
 * flow asynchronously: first the position, then the locations and machines, then the map, its pins
 * and the layout. The fetched lists are written back to DataFile.Instance so that a later opening
 * can reuse the locations. Tapping a pin's info window opens that machine's DetailPage modally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Geolocator;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;
using Zennelix.Models;
using Plugin.Connectivity;
using Plugin.Permissions.Abstractions;
using Plugin.Permissions;
using Plugin.BLE.Abstractions.EventArgs;
using System.Data;

namespace Zennelix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MapsPage : GenericPage
    {
        /// <summary>
        /// The field has the same name as its element type, so inside this class RGL_Locations
        /// refers to the list. It is filled from the cache or the API, and its contents are written
        /// back to DataFile.Instance.locationsLists.
        /// </summary>
        List<RGL_Locations> RGL_Locations = new List<Models.RGL_Locations>();
        List<MCC_RGL_Machines> MCC_RGL_Machines = new List<Models.MCC_RGL_Machines>();
        
        /// <summary>
        /// A value of 0 means there is no device fix. The center selection in getCoordinates then
        /// falls back to the fixed coordinates.
        /// </summary>
        double latDevice = 0;
        double lonDevice = 0;

        /// <summary>
        /// These fixed coordinates serve as the map center when no device position is known, and as
        /// the position used when GetPositionAsync fails.
        /// </summary>
        double zennelixLat = 45.366611;
        double zennelixLon = 11.092249;

        /// <summary>
        /// This placeholder is replaced by a fresh Map in getCoordinates. Only that new instance
        /// receives pins and is added to the layout.
        /// </summary>
        Map map = new Xamarin.Forms.Maps.Map();

        public MapsPage()
        {
            InitializeComponent();
            // Records on the shared DataFile that the maps tab is the one currently selected.
            DataFile.Instance.selTaps = Constants.TapsSelected.MAPS;
            try
            {
                getCoordinates();                                        
            }
            catch
            {
                // Broadcasts "GoToMaps" through MessagingCenter so that any subscriber can react
                // to a failed start.
                MessagingCenter.Send<object>(this, "GoToMaps");
            }

        }

        /// <summary>
        /// Shows the localized "enable GPS services" alert on this page, with a single button.
        /// </summary>
        private async void testDisplay()
        {
            await DisplayAlert(LOC_Localizations.getLabel("attenzioneString"), LOC_Localizations.getLabel("attivaServiziGPSString"), LOC_Localizations.getLabel("Si"));
        }   

        private async void getCoordinates()
        {
            // These visibility settings apply to the current map instance, and the loading
            // indicator stays shown until the map has been built.
            map.IsVisible = false;
            map.AutomationId = "machineMap";
            loading.IsVisible = true;
            try
            {
                var locator = CrossGeolocator.Current;
                // Geolocator's desired accuracy, in meters.
                locator.DesiredAccuracy = 50;
                if (!CrossGeolocator.Current.IsGeolocationEnabled)
                {
                    // Awaiting the alert pauses the flow until the user dismisses it. The
                    // availability check below then reads the GPS state again.
                    await Application.Current.MainPage.DisplayAlert(LOC_Localizations.getLabel("attenzioneString"), LOC_Localizations.getLabel("attivaServiziGPSString"), LOC_Localizations.getLabel("Si"));
                }
                await Task.Delay(200);
                //controllo se posizione attivo
                if (CrossGeolocator.Current.IsGeolocationAvailable && CrossGeolocator.Current.IsGeolocationEnabled)
                {
                    try
                    {
                        // GeoLocOn is set to true later in this method, so the device fix is
                        // requested only once the map page has been opened before. Otherwise
                        // latDevice and lonDevice stay 0.
                        if (DataFile.Instance.GeoLocOn)
                        {
                            // Waits at most three seconds for a fix. A timeout or any other
                            // failure falls back to the fixed coordinates.
                            var position = await locator.GetPositionAsync(TimeSpan.FromSeconds(3));
                            latDevice = position.Latitude;
                            lonDevice = position.Longitude;
                        }
                    }
                    catch
                    {
                        // Setting both values to the fixed point makes the center check below
                        // treat the fallback as a real position.
                        latDevice = zennelixLat;
                        lonDevice = zennelixLon;
                    }
                }                

                //vado a prendere valori dei locations
                if (DataFile.Instance != null && DataFile.Instance.locationsLists.Count != 0 || DataFile.Instance.machinesLists.Count != 0)
                {
                    //riempio locations con l'ultimo valore ricevuto dall'app 
                    RGL_Locations = DataFile.Instance.locationsLists;
                }
                else
                {
                    // Runs only when the condition above is false, for example when both cached
                    // lists are empty.
                    RGL_Locations = await API.Instance.GetLocationsCurrents();
                }

                // Machines are always fetched fresh, even when the locations come from the cache.
                MCC_RGL_Machines = await API.Instance.GetMachines();

                try
                {
                    double latCenter, lonCenter;
                    latCenter = zennelixLat;
                    lonCenter = zennelixLon;
                    // Both coordinates must be nonzero. For example, a fix at (45.4, 0) still
                    // centers the map on the fixed point.
                    if (latDevice != 0 && lonDevice != 0)
                    {
                        latCenter = latDevice;
                        lonCenter = lonDevice;
                    }
                    //quando apro pagina mappa accendoo flag on globale GeoLoc
                    DataFile.Instance.GeoLocOn = true;


                    // The new map is centered on the chosen point and shows a 50-mile radius
                    // around it.
                    this.map = new Xamarin.Forms.Maps.Map(MapSpan.FromCenterAndRadius(new Position(latCenter, lonCenter), Distance.FromMiles(50)));                    
                    map.IsShowingUser = CrossGeolocator.Current.IsGeolocationEnabled;
                    map.HeightRequest = Application.Current.MainPage.Height;
                    map.WidthRequest = Application.Current.MainPage.Width;
                    map.VerticalOptions = LayoutOptions.FillAndExpand;

                    // Catches the case where the cached locations were taken but were empty.
                    if (RGL_Locations.Count == 0)
                    {
                        RGL_Locations = await API.Instance.GetLocationsCurrents();
                    }

                    foreach (var item in RGL_Locations)
                    {
                        var tmpMachine = new MCC_RGL_Machines();
                        // Locations are matched to machines by the MS serial number. A location
                        // with no matching machine gets no pin.
                        tmpMachine = MCC_RGL_Machines.Where(x => x.MCC_Numero_Serie_MS == item.RGL_MCC_Numero_Serie_MS).FirstOrDefault();
                        if (tmpMachine != null)
                        {
                            // The display name falls back in order: the model's Alias, then its
                            // macro model name, then MCC_Modello. A missing model throws
                            // NullReferenceException at .Alias, which moves on to the next option.
                            var modello = tmpMachine.MCC_Modello;
                            try
                            {
                                modello = DataFile.Instance.modelliBase64Lists.Where(x => x.MDL_Id == tmpMachine.MCC_MDL_Id_Macchina).FirstOrDefault().Alias;
                            }
                            catch
                            {
                                try
                                {
                                    modello = DataFile.Instance.modelliBase64Lists.Where(x => x.MDL_Id == tmpMachine.MCC_MDL_Id_Macchina).FirstOrDefault().MCM_MacroModelli.MCM_Name;
                                }
                                catch
                                { }
                            }
                            //se il pin poi è creato correttamente riempio la mappa
                            try
                            {
                                // Locations missing either coordinate are skipped silently.
                                if (item.RGL_Latitudine != null && item.RGL_Longitudine != null)
                                {
                                    var pin = new Xamarin.Forms.Maps.Pin()
                                    {
                                        Type = PinType.Place,
                                        Position = new Position(item.RGL_Latitudine.Value, item.RGL_Longitudine.Value),
                                        Label = LOC_Localizations.getLabel("cliccaQuiPerAprire"),
                                        Address = modello + " - " + tmpMachine.NumeroSerieAlias
                                    };

                                    // The lambda captures tmpMachine from this iteration. Because
                                    // it is declared inside the loop, each pin opens its own
                                    // machine's detail page using the ZENNELIX serial number.
                                    pin.InfoWindowClicked += (sender, e) => Pin_Clicked(sender, e, tmpMachine.MCC_Numero_Serie_ZENNELIX);
                                    this.map.Pins.Add(pin);
                                }
                            }
                            catch (Exception ex)
                            {
                                // A failure here shows the error text with its stack trace, and
                                // the loop goes on with the next location.
                                await DisplayAlert(LOC_Localizations.getLabel("attenzioneString"), "Errore nella creazione Pin" + ex.Message + ex.StackTrace, LOC_Localizations.getLabel("OK"));
                            }
                        }
                    }

                    try
                    {
                        // The map is wrapped in a zero-spacing StackLayout before it is added to
                        // stackMap from the XAML.
                        var stack = new StackLayout()
                        {
                            Spacing = 0
                        };
                        stack.Children.Add(this.map);
                        stackMap.Children.Add(stack);
                    }
                    catch(Exception ex)
                    {
                        await DisplayAlert(LOC_Localizations.getLabel("attenzioneString"), "Errore nella creazione mappa" + ex.Message + ex.StackTrace, LOC_Localizations.getLabel("OK"));
                    }


                    try
                    {
                        //riempio la lista di locations
                        DataFile.Instance.locationsLists = RGL_Locations;
                        // Storing both lists lets the next opening of the page take the cached
                        // locations instead of calling the API.
                        DataFile.Instance.machinesLists = MCC_RGL_Machines;
                        loading.IsVisible = false;
                        // Reveals the map only after its pins and layout are in place.
                        map.IsVisible = true;
                    }
                    catch(Exception ex)
                    {
                        await DisplayAlert(LOC_Localizations.getLabel("attenzioneString"), "Errore valorizzazione lista" + ex.Message + ex.StackTrace, LOC_Localizations.getLabel("OK"));
                    }
                }
                catch (Exception ex)
                {
                    // Catches failures during map building. The alert shows only the exception
                    // message.
                    await DisplayAlert(LOC_Localizations.getLabel("attenzioneString"), "Errore Generico 1" + ex.Message, LOC_Localizations.getLabel("OK"));
                }
            }
            catch (Exception ex)
            {
                // The outermost handler shows only the exception's Source.
                await DisplayAlert(LOC_Localizations.getLabel("attenzioneString"), "Errore Generico 2" + ex.Source, LOC_Localizations.getLabel("OK"));
            }

        }

        /// <summary>
        /// Receives the ZENNELIX serial number captured by the pin's handler and opens that
        /// machine's details as a modal page, without awaiting the push.
        /// </summary>
        private void Pin_Clicked(object sender, PinClickedEventArgs e, long serialNumberZennelix)
        {
            Navigation.PushModalAsync(new DetailPage(serialNumberZennelix));
        }

        /// <summary>
        /// Shows the same GPS alert as testDisplay, but on Application.Current.MainPage instead of
        /// this page.
        /// </summary>
        private async void showGPSServiceEnable()
        {
            await Application.Current.MainPage.DisplayAlert(LOC_Localizations.getLabel("attenzioneString"), LOC_Localizations.getLabel("attivaServiziGPSString"), LOC_Localizations.getLabel("Si"));
        }
    }
}
