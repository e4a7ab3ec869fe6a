/*
 * Holds header and navigation state for the black box pages. It finds the machine whose MS serial
 * matches the given number and exposes its model alias, serial alias and a connection icon. Logout
 * asks for confirmation, broadcasts Logout, drops the modbus link, clears the modal stack and
 * returns to login. Back on a full board restarts the SIM timer through MessagingCenter and forces
 * a disconnection before the base back handling; a lite board skips that.
 */
using System;
using System.Linq;
using Zennelix.Models;
using Xamarin.Forms;
using Zennelix.XamarinModBus;
using Zennelix.Views;
using Zennelix.Views.BlackBoxPages;

namespace Zennelix.ViewModels
{
    public class BBoxViewModel : LogoutCommandViewModel
    {
        /// <summary>
        /// Starts as an empty machine; the constructor may replace it with null when no machine
        /// matches, and the getters below then return "-".
        /// </summary>
        private MCC_RGL_Machines machine = new MCC_RGL_Machines();
        public MCC_RGL_Machines Machine 
        {
            get { return machine; }
            set
            {
                if (machine != value)
                {
                    machine = value;
                    OnPropertyChanged("Machine");
                    OnPropertyChanged("Model");
                    OnPropertyChanged("SerialNumber");
                }
            }
        }

        public string Model 
        {
            get { 
                if (machine == null)
                {
                    return "-";
                }
                try 
                {
                    // When no model has the machine's model id, FirstOrDefault returns null and
                    // reading Alias throws; the catch then returns the machine's own model text.
                    return DataFile.Instance.modelliBase64Lists.Where(x => x.MDL_Id == machine?.MCC_MDL_Id_Macchina).FirstOrDefault().Alias;
                } 
                catch 
                {
                    return machine?.MCC_Modello; 
                } 
            }
        }

        public string SerialNumber { get { return machine != null ? machine.NumeroSerieAlias : "-"; } }

        /// <summary>
        /// Set once in the constructor; decides whether back also disconnects.
        /// </summary>
        private bool lite;

        private bool loading;
        public bool Loading 
        {
            get { return loading; }
            set
            {
                if (loading != value)
                {
                    loading = value;
                    OnPropertyChanged("Loading");
                }
            }
        }

        public string Icon 
        {
            get { 
                // Computed from the global BLE flag with no change notification, so it shows the
                // state at the moment a binding reads it.
                if (App.BleConnected) 
                { 
                    return "BLE.png";
                } 
                else 
                {
                    return "wifiIcon.png";
                }
            }
        }

        #region costruttori

        public BBoxViewModel(int BBoxMatricola, bool isLite = false) 
        {
            try
            {
                lite = isLite;
                // If the lookup throws, the exception is swallowed and Machine keeps its initial
                // empty machine.
                this.Machine = DataFile.Instance.machinesLists.Where(x => x.MCC_Numero_Serie_MS == BBoxMatricola).FirstOrDefault();
            }
            catch
            {

            }
        }
        #endregion

        #region LogoutCommand

        protected override async void ExecuteLogoutCmd()
        {
            var response = await Application.Current.MainPage.DisplayAlert(LOC_Localizations.getLabel("attenzioneString"),
                        LOC_Localizations.getLabel("sicuroDiVolerUscireString"), LOC_Localizations.getLabel("Si"), LOC_Localizations.getLabel("No"));
            if (response)
            {
                // Subscribers get the message before the link is disconnected and the pages are
                // replaced.
                MessagingCenter.Send<LogoutCommandViewModel>(this, "Logout");
                App.modbus.disconnect();
                // Modals are popped one at a time without animation until the stack is empty; only
                // then is MainPage replaced by login.
                while (Application.Current.MainPage.Navigation.ModalStack.Count > 0)
                {
                    await Application.Current.MainPage.Navigation.PopModalAsync(false);
                }
                Application.Current.MainPage = new LoginUser();
            }
        }
        #endregion

        #region BackCommand

        protected override void ExecuteBackCmd()
        {
            // Only full boards restart the SIM timer and show Loading while the modbus link is
            // forcibly dropped; lite boards go straight to the base handling.
            if (!lite)
            {
                MessagingCenter.Send<object>(this, "StartTimerSIM");
                Loading = true;
                App.modbus.forceDisconnection();
            }
            base.ExecuteBackCmd();
        }

        #endregion
    }
}
