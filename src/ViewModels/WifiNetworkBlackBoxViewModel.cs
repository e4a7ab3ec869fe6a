/*
 * Drives a page that writes a site's saved Wi-Fi networks to a machine over Modbus. The
 * constructor reads the networks of the machine's site from the local database. The SetWifiNetwork
 * command then sends each network, with name and password packed into one ASCII buffer, to its own
 * slot on the board, pausing between writes and reporting either success or the first failure.
 * Back either closes the modal page or defers to the base view model, and logout drops the Modbus
 * link and returns to the login page.
 */
using Zennelix.BlackBoxPages;
using Zennelix.Models;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Windows.Input;
using Zennelix.XamarinModBus;

namespace Zennelix.ViewModels
{
    public class WifiNetworkBlackBoxViewModel : BBoxViewModel
    {
        int BBoxMatricola = 0;

        /// <summary>
        /// The setter raises notices for the list and for every property derived from it, so
        /// ListNetwork and both visibility flags refresh together. Assigning the same reference
        /// raises nothing.
        /// </summary>
        public List<WFC_WiFiCantiere> ListWfc
        {
            get => listWfc;
            set
            {
                if(value != listWfc)
                {
                    listWfc = value;
                    OnPropertyChanged(nameof(ListWfc));
                    OnPropertyChanged(nameof(ListNetwork));
                    OnPropertyChanged(nameof(ListWfcVisible));
                    OnPropertyChanged(nameof(NoWfcVisible));
                }
            }
        }

        /// <summary>
        /// These flags read Count directly, so they depend on ListWfc being non-null, which the
        /// field initializer and the constructor both ensure.
        /// </summary>
        public bool ListWfcVisible => ListWfc.Count > 0;
        public bool NoWfcVisible => ListWfc.Count == 0;
        /// <summary>
        /// Each read builds a new collection copied from the list, so bindings get a snapshot, not
        /// live updates.
        /// </summary>
        public ObservableCollection<WFC_WiFiCantiere> ListNetwork => listWfc.Count > 0
                                                                        ? new ObservableCollection<WFC_WiFiCantiere>(listWfc)
                                                                        : new ObservableCollection<WFC_WiFiCantiere>();

        public bool BluetoothCmdVisible => App.BleConnected;

        /// <summary>
        /// Selects the back behaviour: true pops the top modal page, false runs the base back
        /// command.
        /// </summary>
        bool lite = true;

        List<WFC_WiFiCantiere> listWfc = new List<WFC_WiFiCantiere>();

        public WifiNetworkBlackBoxViewModel(int matricola, bool isLite = true) : base(matricola, false)
        {
            lite = isLite;
            BBoxMatricola = matricola;
            // Loads only the networks whose site id matches the machine's site, read from the
            // local database at construction time; a board of no known machine has none.
            ListWfc = Machine == null ? new List<WFC_WiFiCantiere>() : App.database.Table<WFC_WiFiCantiere>().Where(x => x.WFC_CAN_Id == Machine.MCC_CAN_Id).ToList();            
            // ExecuteSetWifiCmd tests Loading again itself, so a call made while a write run is
            // active does nothing.
            SetWifiNetwork = new Command(() => ExecuteSetWifiCmd(), () => !Loading);
        }

        /// <summary>
        /// Forces the Modbus link closed and swallows any exception from it, so the caller never
        /// sees a failure here.
        /// </summary>
        public void disappear()
        {
            try
            {
                App.modbus.forceDisconnection();
            }
            catch
            {

            }
        }

        public ICommand SetWifiNetwork { get; protected set; }



        /// <summary>
        /// Writes the networks in list order and keeps Loading set for the whole run. An empty list
        /// shows a warning, and the loop then does nothing. A null result shows the error alert and
        /// stops the run, so later networks are not sent.
        /// </summary>
        protected async void ExecuteSetWifiCmd()
        {
            if (!Loading)
            {
                Loading = true;

                if (listWfc.Count() == 0)
                {
                    await Application.Current.MainPage.DisplayAlert(LOC_Localizations.getLabel("attenzioneString"), LOC_Localizations.getLabel("NoNetworkHasBeenSetForCurrentMachine"), LOC_Localizations.getLabel("OK"));
                }

                for (int i = 0; i < listWfc.Count(); i++)
                {
                    var data = ModBusUtility.GetBytesAsciiFromString(listWfc[i].WFC_SSID, 41); //da 41 perche 40 + 1  per 0x00 come da messaggio wifiopen
                    // The password gets a 21-byte field, appended after the name field so that
                    // both go out in a single write.
                    var dataPass = ModBusUtility.GetBytesAsciiFromString(listWfc[i].WFC_Password, 21);
                    data.AddRange(dataPass);

                    // Each index waits 3 s: index 0 writes to SSID1, indexes 1 to 4 to SSID2 to
                    // SSID5. The board has no sixth slot: index 5 is not written and ends the
                    // sequence with the error alert.
                    byte[] addr = BufferData.SetWifiSSID1;

                    switch (i)
                    {
                        case 1:
                            await Task.Delay(3000);
                            addr = BufferData.SetWifiSSID2;
                            break;
                        case 2:
                            await Task.Delay(3000);
                            addr = BufferData.SetWifiSSID3;
                            break;
                        case 3:
                            await Task.Delay(3000);
                            addr = BufferData.SetWifiSSID4;
                            break;
                        case 4:
                            await Task.Delay(3000);
                            addr = BufferData.SetWifiSSID5;
                            break;
                        default:
                            await Task.Delay(3000);
                            // Index 0 also reaches this default branch, since there is no case 0,
                            // so it keeps SSID1; only index 5 and above get null.
                            addr = i == 0 ? BufferData.SetWifiSSID1 : null;
                            break;
                    }

                    // A null address skips the write and counts as a failure. Only a null result
                    // counts as failure; any short value moves on to the next network.
                    short? result = addr == null ? null : await App.modbus.sendCommandWriteASCIIString(addr, data.ToArray());
                    if (result == null)
                    {
                        await Application.Current.MainPage.DisplayAlert(LOC_Localizations.getLabel("attenzioneString"), LOC_Localizations.getLabel("ErrorInNetworkConfiguration"), LOC_Localizations.getLabel("OK"));
                        break;
                    }


                    // With three networks, the success alert shows after index 2 is written. With
                    // more than five it never shows, because index 5 breaks out first.
                    if (i == listWfc.Count() - 1)
                    {
                        await Application.Current.MainPage.DisplayAlert(LOC_Localizations.getLabel("attenzioneString"), LOC_Localizations.getLabel("WifiNetworksHaveBeenSuccessfullyConfigured"), LOC_Localizations.getLabel("OK"));
                    }
                }

                // Cleared after the loop ends, whether it finished or broke out, so the command
                // can run again.
                Loading = false;
            }
        }

        /// <summary>
        /// After the user confirms, this broadcasts Logout, drops the Modbus link, pops every modal
        /// page without animation and only then replaces the main page with the login page. If the
        /// user declines, nothing happens.
        /// </summary>
        protected async override void ExecuteLogoutCmd()
        {
            if (await Application.Current.MainPage.DisplayAlert(LOC_Localizations.getLabel("attenzioneString"), LOC_Localizations.getLabel("sicuroDiVolerUscireString"), LOC_Localizations.getLabel("Si"), LOC_Localizations.getLabel("No")))
            {
                MessagingCenter.Send(this as LogoutCommandViewModel, "Logout");
                App.modbus.disconnect();
                while (Application.Current.MainPage.Navigation.ModalStack.Count > 0)
                {
                    await Application.Current.MainPage.Navigation.PopModalAsync(false);
                }

                Application.Current.MainPage = new Views.LoginUser();
            }
        }

        /// <summary>
        /// When lite is true this pops the top modal page; otherwise the base back command runs.
        /// </summary>
        protected override async void ExecuteBackCmd()
        {
            if (lite)
            {
                await Application.Current.MainPage.Navigation.PopModalAsync();
            }
            else
            {
                base.ExecuteBackCmd();
            }
        }

    }
}
