/*
 * Runs the bottom command bar with three tabs: fleet, site maps and sites. Each command replaces
 * Application.Current.MainPage with the matching page unless that page is already shown, and
 * records the choice in DataFile.Instance.selTaps. At construction, colorTaps reads that value to
 * pick which tab icon is blue. The "GoToFlotta", "GoToMaps" and "GoToCantieri" messages let other
 * view models trigger the same navigation.
 */
using System.Windows.Input;
using Zennelix.Views;
using Zennelix.Models;
using Xamarin.Forms;
using System.Linq;

namespace Zennelix.ViewModels
{
    public class DownCommandBarViewModel : GenericViewModel
    {
        public ICommand LocationCommand { protected set; get; }
        /// <summary>
        /// Opens the maps page only when the first "ShowCardGeolocalizzazione" claim parses as
        /// true. Its value must be text bool.Parse accepts, such as "true" or "False". A false
        /// value shows a permission alert instead.
        /// </summary>
        protected void ExecuteLocationCmd()
        {
            if (Application.Current.MainPage.GetType() != typeof(MapsPage)) {
                if (bool.Parse(DataFile.Instance.listClaims.Where(x => x.type == "ShowCardGeolocalizzazione").FirstOrDefault().value))
                {
                    // Set before the page is built, because colorTaps reads selTaps whenever a bar
                    // view model is constructed.
                    DataFile.Instance.selTaps = Constants.TapsSelected.MAPS;
                    Application.Current.MainPage = new MapsPage();
                }
                else
                    Application.Current.MainPage.DisplayAlert(LOC_Localizations.getLabel("attenzioneString"), LOC_Localizations.getLabel("PermissionDenied"), LOC_Localizations.getLabel("OK"));
            }
        }
        protected bool CanExecuteLocationCmd()
        {
            return true;
        }
        public ICommand CantieriCommand { protected set; get; }
        /// <summary>
        /// Unlike the location command, no claim is checked here.
        /// </summary>
        protected void ExecuteCantieriCmd()
        {
            if (Application.Current.MainPage.GetType() != typeof(CantieriPage))
            {
                DataFile.Instance.selTaps = Constants.TapsSelected.CANTIERI;
                Application.Current.MainPage = new CantieriPage();
            }
        }
        protected bool CanExecuteCantieriCmd()
        {
            return true;
        }
        public ICommand FlottaCommand { protected set; get; }
        /// <summary>
        /// selTaps is set before the page check, so the fleet tab is recorded even when a fleet
        /// page is already shown. App.IsCommercial chooses between the two fleet pages.
        /// </summary>
        protected void ExecuteFlottaCmd()
        {
            DataFile.Instance.selTaps = Constants.TapsSelected.FLOTTA;
            if (App.IsCommercial)
            {
                if (Application.Current.MainPage.GetType() != typeof(FlottaPage))
                {
                    Application.Current.MainPage = new FlottaPage();
                }
            }
            else
            {
                if (Application.Current.MainPage.GetType() != typeof(Views.BravaTecPages.FlottaPageTech))
                {
                    Application.Current.MainPage = new Views.BravaTecPages.FlottaPageTech();
                }
            }
        }
        protected bool CanExecuteFlottaCmd()
        {
            return true;
        }
        /// <summary>
        /// Image file names bound to the three tab icons.
        /// </summary>
        string flottaSource;
        string locationSource;
        string cantieriSource;
        public string FlottaSource
        {
            get
            {
                return flottaSource;
            }
            set
            {
                if (flottaSource != value)
                {
                    flottaSource = value;
                    OnPropertyChanged("FlottaSource");
                }
            }
        }
        public string LocationSource
        {
            get
            {
                return locationSource;
            }
            set
            {
                if (locationSource != value)
                {
                    locationSource = value;
                    OnPropertyChanged("LocationSource");
                }
            }
        }
        public string CantieriSource
        {
            get
            {
                return cantieriSource;
            }
            set
            {
                if (cantieriSource != value)
                {
                    cantieriSource = value;
                    OnPropertyChanged("CantieriSource");
                }
            }
        }
        /// <summary>
        /// Resets all three icons to their plain images, then swaps in the "Blue" variant for the
        /// selected tab. Any other selTaps value leaves all three plain.
        /// </summary>
        void colorTaps()
        {
            FlottaSource = "flottaDown.png";
            LocationSource = "locationDown.png";
            CantieriSource = "cantieriDown.png";

            switch (DataFile.Instance.selTaps)
            {
                case Constants.TapsSelected.FLOTTA:
                    FlottaSource = "flottaDownBlue.png";
                    break;
                case Constants.TapsSelected.CANTIERI:
                    CantieriSource = "cantieriDownBlue.png";
                    break;
                case Constants.TapsSelected.MAPS:
                    LocationSource = "locationDownBlue.png";
                    break;
                default:
                    break;
            }
        }
        public DownCommandBarViewModel()
        {
            colorTaps();


            this.LocationCommand = new Command(
                execute: () =>
                {
                    this.ExecuteLocationCmd();
                },
                canExecute: () =>
                {
                    return this.CanExecuteLocationCmd();
                });
            this.CantieriCommand = new Command(
                execute: () =>
                {
                    this.ExecuteCantieriCmd();
                },
                canExecute: () =>
                {
                    return this.CanExecuteCantieriCmd();
                });
            this.FlottaCommand = new Command(
                execute: () =>
                {
                    this.ExecuteFlottaCmd();
                },
                canExecute: () =>
                {
                    return this.CanExecuteFlottaCmd();
                });
            // Subscribed with sender type object, so only messages sent as object reach these
            // handlers. The handlers call the Execute methods directly and skip CanExecute, which
            // always returns true anyway.
            MessagingCenter.Subscribe<object>(this, "GoToFlotta", (sender) =>
            {
                this.ExecuteFlottaCmd();
            });
            MessagingCenter.Subscribe<object>(this, "GoToMaps", (sender) =>
            {
                this.ExecuteLocationCmd();
            });
            MessagingCenter.Subscribe<object>(this, "GoToCantieri", (sender) =>
            {
                this.ExecuteCantieriCmd();
            });
        }
    }
}
