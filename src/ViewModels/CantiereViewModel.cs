/*
 * Holds one site for its detail view: the site, a date, coordinates, an image and a readable place
 * name. It offers commands to open the outdoor map or the indoor positioning page. getPosition
 * turns Lat and Lon into a place name through reverse geocoding, but only while Loading is true,
 * the Google API is enabled and the geolocation claim is true. The two claim flags read the
 * current claim list on each access. IndoorPositionCommand is built only for sites with beacon
 * positioning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zennelix.Models;
using Xamarin.Forms;
using System.Threading.Tasks;
using Zennelix.Views;
using System.Windows.Input;

namespace Zennelix.ViewModels
{
    public class CantiereViewModel : GenericViewModel
    {
        private CAN_Cantiere cantiere;
        public CAN_Cantiere Cantiere { set { if (this.cantiere != value) { cantiere = value; OnPropertyChanged("Cantiere"); } } get { return this.cantiere; } }

        private DateTime dateCom;
        public DateTime DateCom { set { if (dateCom != value) { dateCom = value; OnPropertyChanged("DateCom"); } } get { return this.dateCom; } }

        private string position;
        public string Position { set { if (position != value) { position = value; OnPropertyChanged("Position"); } } get { return this.position; } }

        private string immagine;
        public string Immagine { set { if (immagine != value) { immagine = value; OnPropertyChanged("Immagine"); } } get { return this.immagine; } }

        double lat;
        public double Lat { get { return lat; } set { if (lat != value) { lat = value; OnPropertyChanged("Lat"); } } }
        double lon;
        public double Lon { get { return lon; } set { if (lon != value) { lon = value; OnPropertyChanged("Lon"); } } }

        private bool loading;
        public bool Loading { get { return this.loading; } set { if (loading != value) { loading = value; OnPropertyChanged("Loading"); } } }        

        /// <summary>
        /// Parses the value of the first claim of that type; a missing claim throws on the null
        /// result and a value other than true or false throws on parse.
        /// </summary>
        public bool Geoloc
        {
            get
            {
                return bool.Parse(DataFile.Instance.listClaims.Where(x => x.type == "ShowCardGeolocalizzazione").FirstOrDefault().value);
            }
        }

        public bool Positioning
        {
            get
            {
                return bool.Parse(DataFile.Instance.listClaims.Where(x => x.type == "ShowCardPositioning").FirstOrDefault().value);
            }
        }

        public CantiereViewModel(CAN_Cantiere cant)
        {
            // Set on the field, so no change event is raised; Lat, Lon and Loading are left for
            // the caller to set before getPosition.
            this.cantiere = cant;            
            PositionCommand = new Command(() => ExecutePositionCmd(), () => CanExecutePositionCmd());
            if (cant.CAN_BeaconPositioning)
            {
                // Only sites with beacon positioning get this command; for others the property
                // stays null.
                IndoorPositionCommand = new Command(() => ExecuteIndoorPositionCmd(), () => CanExecuteIndoorPositionCmd());
            }
        }

        /// <summary>
        /// Does nothing unless Loading is true, so callers set Loading and the coordinates first;
        /// Loading is cleared at the end whether or not a name was found.
        /// </summary>
        public async Task getPosition()
        {
            if (this.Loading)
            {               
                try
                {
                    if (App.GoogleAPIEnable)
                    {
                        if (this.Geoloc)
                        {
                            // Reverse geocodes the exact coordinates, and if nothing comes back
                            // retries with both rounded to three decimals, so 45.46427 and 9.18912
                            // become 45.464 and 9.189.
                            GoogleAPIRevGeo res = await API.GetLocationsGoogleAPIMethod(lat, lon);
                            if (res.results.Count == 0)
                            {
                                res = await API.GetLocationsGoogleAPIMethod(Math.Round(lat, 3), Math.Round(lon, 3));
                            }
                            if (res.results.Count > 0)
                            {
                                // Tries ever wider result types and stops at the first that yields
                                // a name: locality, postal town, level-3 then level-2
                                // administrative area; the last step takes a postal-code result
                                // and reads its level-2 administrative area component.
                                Position = getPositionFromApiResult(res.results, "locality"); //così mi prendo la città eventuale
                            
                                if (string.IsNullOrEmpty(Position))
                                {
                                    Position = getPositionFromApiResult(res.results, "postal_town"); //così mi prendo la città eventuale
                                }

                                if (string.IsNullOrEmpty(Position))
                                {
                                    Position = getPositionFromApiResult(res.results, "administrative_area_level_3"); //così mi prendo la città eventuale
                                }

                                if (string.IsNullOrEmpty(Position))
                                {
                                    Position = getPositionFromApiResult(res.results, "administrative_area_level_2");
                                }

                                if (string.IsNullOrEmpty(Position))
                                {
                                    Position = getPositionFromApiResult(res.results, "postal_code", "administrative_area_level_2");
                                }
                            }
                        }
                    }
                }
                catch
                {
                    // A failed lookup (network error, missing or malformed claim) leaves the
                    // position empty; Loading is still cleared below.
                }
                this.Loading = false;
            }
        }

        /// <summary>
        /// Uses the same type for matching the result and its component.
        /// </summary>
        private string getPositionFromApiResult(List<GoogleApiRevGeoRes> listRes, string toSearch)
        {
            return getPositionFromApiResult(listRes, toSearch, toSearch);
        }

        /// <summary>
        /// Takes the first result whose types include toSearchType, then the first of its address
        /// components whose types include toSearchComponent, and returns that component's long
        /// name. When either has no match, First throws and null is returned, which moves
        /// getPosition on to the next type.
        /// </summary>
        private string getPositionFromApiResult(List<GoogleApiRevGeoRes> listRes, string toSearchType, string toSearchComponent)
        {
            try
            {
                return listRes.Where(x => x.types.Contains(toSearchType)).First().address_components.Where(x => x.types.Contains(toSearchComponent)).First().long_name;
            }
            catch
            {
                return null;
            }
        }
        #region PositionCommand
        public ICommand PositionCommand { protected set; get; }

        protected async void ExecutePositionCmd()
        {
            // Opens the map modal with the current coordinates and the site.
            await Application.Current.MainPage.Navigation.PushModalAsync(new DetailMapsPageCantieri(Lat, Lon, cantiere));
        }

        protected bool CanExecutePositionCmd()
        {
            return true;
        }
        #endregion

        #region IndoorPositionCommand
        public ICommand IndoorPositionCommand { protected set; get; }

        protected async void ExecuteIndoorPositionCmd()
        {
            // Opens the indoor positioning page for this site as a modal.
            await Application.Current.MainPage.Navigation.PushModalAsync(new WorkspacePositioningPage(cantiere));
        }

        protected bool CanExecuteIndoorPositionCmd()
        {
            return true;
        }
        #endregion
    }
}
