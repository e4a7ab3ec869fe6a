/*
 * Exposes one command per menu tile. Each command either replaces Application.Current.MainPage
 * outright or pushes a modal page. Visibility properties are computed from the logged user and
 * App.IsCommercial, and the commands re-check them. The black-box command signals the page through
 * MessagingCenter when Bluetooth cannot be used.
 */
using System.Windows.Input;
using Plugin.BLE;
using Xamarin.Forms;
using Zennelix.Models;
using Zennelix.Views;
using Zennelix.Views.BlackBoxPages;
using Zennelix.Views.BravaTecPages;

namespace Zennelix.ViewModels
{
    /// <summary>
    /// The main menu: a tile for each area, the maintenance bar and the black-box button of the
    /// technician app, and the logout inherited from LogoutCommandViewModel.
    /// </summary>
    public class MainMenuViewModel : LogoutCommandViewModel
    {
        #region Variabili classe
        /// <summary>
        /// Read on every access, so it follows the current DataFile user.
        /// </summary>
        public bool LoggedIn
        {
            get { return DataFile.Instance.userLogged != null; }
        }

        /// <summary>
        /// A new maintenance record is written from the technician app, by the users the
        /// technician menu lets into the maintenance history.
        /// </summary>
        public bool MainteinanceVisible
        {
            get
            {
                // LoggedIn is tested first, so userLogged is non-null when the role flags are
                // read. The commercial app never shows the bar.
                return !App.IsCommercial && LoggedIn && (DataFile.Instance.userLogged.HasTechRole || DataFile.Instance.userLogged.AUS_Mainteinance || DataFile.Instance.userLogged.IsAdmin);
            }
        }

        /// <summary>
        /// Both images are set only in the technician app and stay null in the commercial one.
        /// </summary>
        public ImageSource ImageBBox { get; set; }
        public ImageSource BboxImage { get; set; }

        private bool loadingBBox = false;
        /// <summary>
        /// The spinner takes the place of the black-box button while the search page opens.
        /// </summary>
        public bool LoadingBBox
        {
            get { return loadingBBox; }
            set
            {
                if (loadingBBox != value)
                {
                    loadingBBox = value;
                    OnPropertyChanged("LoadingBBox");
                    OnPropertyChanged("VisibleImageBBox");
                }
            }
        }

        /// <summary>
        /// False in the commercial app, and also while the search page is opening.
        /// </summary>
        public bool VisibleImageBBox
        {
            get { return !App.IsCommercial && !loadingBBox; }
        }
        #endregion

        #region Costruttori
        /// <summary>
        /// Builds every command once. None has a CanExecute, so all are always enabled.
        /// </summary>
        public MainMenuViewModel()
        {
            if (!App.IsCommercial)
            {
                ImageBBox = "backgroundMenuDown.png";
                BboxImage = "BLE.png";
            }
            SettingsCommand = new Command(() => ExecuteSettingsCmd());
            MapCommand = new Command(() => ExecuteMapCmd());
            SiteCommand = new Command(() => ExecuteSiteCmd());
            FleetCommand = new Command(() => ExecuteFleetCmd());
            AccountCommand = new Command(() => ExecuteAccountCmd());
            MainteinanceCommand = new Command(() => ExecuteMainteinanceCmd());
            BBoxCommand = new Command(() => ExecuteBBoxCmd());
        }
        #endregion

        #region SettingsCommand
        public ICommand SettingsCommand { get; protected set; }
        protected void ExecuteSettingsCmd()
        {
            // Replacing MainPage leaves no back stack; only maintenance and Bluetooth are pushed
            // as modal pages.
            Application.Current.MainPage = new SettingsPage();
        }
        #endregion

        #region MapCommand
        public ICommand MapCommand { get; protected set; }
        protected void ExecuteMapCmd()
        {
            // The selected tab is recorded before the page is constructed.
            DataFile.Instance.selTaps = Constants.TapsSelected.MAPS;
            Application.Current.MainPage = new MapsPage();
        }
        #endregion

        #region SiteCommand
        public ICommand SiteCommand { get; protected set; }
        protected void ExecuteSiteCmd()
        {
            DataFile.Instance.selTaps = Constants.TapsSelected.CANTIERI;
            Application.Current.MainPage = new CantieriPage();
        }
        #endregion

        #region FleetCommand
        public ICommand FleetCommand { get; protected set; }
        protected void ExecuteFleetCmd()
        {
            DataFile.Instance.selTaps = Constants.TapsSelected.FLOTTA;
            // The commercial app opens FlottaPage; the technician app opens FlottaPageTech.
            if (App.IsCommercial)
            {
                Application.Current.MainPage = new FlottaPage();
            }
            else
            {
                Application.Current.MainPage = new FlottaPageTech();
            }
        }
        #endregion

        #region AccountCommand
        public ICommand AccountCommand { get; protected set; }
        protected void ExecuteAccountCmd()
        {
            Application.Current.MainPage = new AccountPage(DataFile.Instance.userLogged, true);
        }
        #endregion

        #region MainteinanceCommand
        public ICommand MainteinanceCommand { get; protected set; }
        protected async void ExecuteMainteinanceCmd()
        {
            // Checked again here because the command runs even when the bar is hidden.
            if (MainteinanceVisible)
            {
                await Application.Current.MainPage.Navigation.PushModalAsync(new MainteinancePage());
            }
        }
        #endregion

        #region BBoxCommand
        public ICommand BBoxCommand { get; protected set; }

        /// <summary>
        /// The board is searched over Bluetooth: with Bluetooth off the frame with the black-box
        /// message shows instead of the search page.
        /// </summary>
        protected async void ExecuteBBoxCmd()
        {
            if (!CrossBluetoothLE.Current.IsAvailable || !CrossBluetoothLE.Current.IsOn)
            {
                // Subscribers to "ShowFrame" receive this view model as the sender.
                MessagingCenter.Send<MainMenuViewModel>(this, "ShowFrame");
            }
            else
            {
                // Stays true until the push completes, then returns the button.
                LoadingBBox = true;
                await Application.Current.MainPage.Navigation.PushModalAsync(new BluetoothPage());
                LoadingBBox = false;
            }
        }
        #endregion
    }
}
