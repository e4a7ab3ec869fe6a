/*
 * Scans for BLE devices, lists them and, when one is selected, connects and opens the matching
 * black box page as a modal. The constructor starts a scan, resets App.modbus to an unconnected
 * BleModBus, and rescans whenever the lite menu view model sends StartSensing. select branches on
 * device state. A recognized machine connects with a board type read from its name. An active
 * device without one asks for a PIN and opens the debug page. Anything else gets an alert. Both
 * connect paths close an open BLE link first and replace the shared App.modbus and
 * App.BleConnected.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Zennelix.Models;
using Xamarin.Forms;
using Zennelix.BLEUtil;
using Zennelix.XamarinModBus;
using Zennelix.BlackBoxPages;
using Zennelix.Views.BlackBoxPages;

namespace Zennelix.ViewModels
{
    public class BluetoothPageViewModel : GenericViewModel
    {
        private ObservableCollection<DeviceDiscovered> deviceList = new ObservableCollection<DeviceDiscovered>();
        public ObservableCollection<DeviceDiscovered> DeviceList 
        {
            get { return deviceList; }
            set 
            { 
                if (deviceList != value)
                {
                    deviceList = value;
                    OnPropertyChanged("DeviceList");
                }
            }
        }

        private bool loader;
        public bool Loader 
        {
            get { return loader; }
            set
            {
                if (loader != value)
                {
                    loader = value;
                    OnPropertyChanged("Loader");
                }
            }
        }
        
        /// <summary>
        /// Performs the scan; StartScanAsync returns a whole new list, which replaces DeviceList.
        /// </summary>
        private BluetoothConnect bleConnect {get;set;} = new BluetoothConnect();

        public BluetoothPageViewModel()
        {
            ScanCommand = new Command(() => ExecuteScanCmd(), () => true);
            // Not awaited, so the scan runs while construction continues.
            WaitScanAsync();
            App.modbus = new BleModBus();
            // The view model stays subscribed, and every StartSensing message starts a new scan.
            MessagingCenter.Subscribe<MenuBlackBoxLiteViewModel>(this, "StartSensing", (sender) => WaitScanAsync());
        }

        /// <summary>
        /// Loader is on during the scan and off afterwards in both outcomes; a failure shows the
        /// exception message and stack trace in an alert.
        /// </summary>
        public async void WaitScanAsync()
        {
            try 
            {
                Loader = true;
                DeviceList = await bleConnect.StartScanAsync();
                Loader = false;
            } 
            catch (Exception ex)
            {
                Loader = false;
                await Application.Current.MainPage.DisplayAlert(LOC_Localizations.getLabel("attenzioneString"), ex.Message + ex.StackTrace, LOC_Localizations.getLabel("Ok"));
            }            
        }

        public async void select(DeviceDiscovered dev)
        {
            if (dev.MachineFounded) {
                Loader = true;
                try {
                    // An open BLE link is closed before a new BleModBus replaces it.
                    if (App.BleConnected) {
                        App.modbus.disconnect();
                    }

                    BLEBoardType type = BLEBoardType.Full;
                    bool bboxLite = false;
                    int serial = 0;
                    // Board type and serial come from the device name. Spaces are removed, then
                    // the six characters after the prefix are parsed. For "Ble light 123456" the
                    // text becomes "Blelight123456", Substring(8, 6) gives "123456" and serial is
                    // 123456. The "lite" prefix is one character shorter, hence the 7. Any other
                    // name keeps the full board type.
                    if (dev.NameDevice.StartsWith("Ble light") || dev.NameDevice.StartsWith("BLE LIGHT"))
                    {
                        type = BLEBoardType.LiteUBlox;
                        bboxLite = true;
                        // A name that is too short or not numeric throws here and ends in the
                        // connection-error alert.
                        serial = int.Parse(dev.NameDevice.Replace(" ", "").Substring(8, 6));
                    }
                    else if (dev.NameDevice.StartsWith("Ble lite") || dev.NameDevice.StartsWith("BLE LITE"))
                    {
                        type = BLEBoardType.LiteTelit;
                        bboxLite = true;
                        serial = int.Parse(dev.NameDevice.Replace(" ", "").Substring(7, 6));
                    }

                    App.modbus = new BleModBus(dev.GuidDevice, type);
                    App.BleConnected = await App.modbus.connect();

                    // A connected lite board opens the lite menu with the parsed serial; a lite
                    // board that did not connect continues to the role check below.
                    if (App.BleConnected && bboxLite)
                    {                        
                        await Application.Current.MainPage.Navigation.PushModalAsync(new MenuBlackBoxLite(serial));
                    }
                    else if (DataFile.Instance.userLogged.HasTechRole || DataFile.Instance.userLogged.IsAdmin) {

                        // The full menu opens only for technicians and admins, after the serial
                        // register is read from the board; null means the read got no value.
                        int? numeroMatricola = await App.modbus.sendCommandReadInt32(BufferData.NumeroMatricola);
                       
                        if (numeroMatricola.HasValue) {
                                               
                            // The second argument is the device name after its first four
                            // characters, parsed as an integer.
                            await Application.Current.MainPage.Navigation.PushModalAsync(new MenuBlackBox(numeroMatricola.Value,int.Parse(dev.NameDevice.Substring(4))));
                            // The list is emptied after the modal opens, so this page shows no
                            // devices until the next scan.
                            DeviceList = new ObservableCollection<DeviceDiscovered>();
                        }
                        else {
                            await Application.Current.MainPage.DisplayAlert(LOC_Localizations.getLabel("attenzioneString"), LOC_Localizations.getLabel("connectionLostPleaseRetry"), LOC_Localizations.getLabel("Ok"));
                        }
                    }
                    else {
                        await Application.Current.MainPage.DisplayAlert(LOC_Localizations.getLabel("attenzioneString"), LOC_Localizations.getLabel("pleaseSelectAnotherNetwork"), LOC_Localizations.getLabel("Ok"));
                        
                    }
                }
                catch {
                    await Application.Current.MainPage.DisplayAlert(LOC_Localizations.getLabel("attenzioneString"), LOC_Localizations.getLabel("connectionErrorPleaseRetry"), LOC_Localizations.getLabel("Ok"));                    
                }
                // Cleared after both success and failure, since the catch does not rethrow.
                Loader = false;
            }
            else if (dev.Active)
            {
                var pin = await Application.Current.MainPage.DisplayPromptAsync("PIN", "Please insert PIN");
                // Only the expected PIN continues; any other entry, or a cancelled prompt, shows
                // the wrong-PIN alert.
                if (pin == "3222")
                {
                    Loader = true;
                    try
                    {
                        if (App.BleConnected)
                        {
                            App.modbus.disconnect();
                        }

                        // The debug path connects as a full board whatever the device name.
                        BLEBoardType type = BLEBoardType.Full;

                        App.modbus = new BleModBus(dev.GuidDevice, type);
                        // The connection result is not checked here; a failed connect shows up as a
                        // failed read below, which ends in the connection-error alert.
                        App.BleConnected = await App.modbus.connect();
                        if (DataFile.Instance.userLogged.HasTechRole || DataFile.Instance.userLogged.IsAdmin)
                        {

                            int? numeroMatricola = await App.modbus.sendCommandReadInt32(BufferData.NumeroMatricola);

                            if (numeroMatricola.HasValue)
                            {
                                // Opens the debug page for the serial read from the board instead
                                // of the normal menu.
                                await Application.Current.MainPage.Navigation.PushModalAsync(new DebugBlackBox(numeroMatricola.Value));
                                DeviceList = new ObservableCollection<DeviceDiscovered>();
                            }
                            else
                            {
                                await Application.Current.MainPage.DisplayAlert(LOC_Localizations.getLabel("attenzioneString"), LOC_Localizations.getLabel("connectionLostPleaseRetry"), LOC_Localizations.getLabel("Ok"));
                            }
                        }
                        else
                        {
                            await Application.Current.MainPage.DisplayAlert(LOC_Localizations.getLabel("attenzioneString"), LOC_Localizations.getLabel("pleaseSelectAnotherNetwork"), LOC_Localizations.getLabel("Ok"));
                        }
                    }
                    catch
                    {
                        await Application.Current.MainPage.DisplayAlert(LOC_Localizations.getLabel("attenzioneString"), LOC_Localizations.getLabel("connectionErrorPleaseRetry"), LOC_Localizations.getLabel("Ok"));
                    }
                    Loader = false;
                } else {
                    await Application.Current.MainPage.DisplayAlert(LOC_Localizations.getLabel("attenzioneString"), "Wrong PIN", LOC_Localizations.getLabel("Ok"));
                }
            }
            else
            {
                // Devices that are neither recognized machines nor active are refused.
                await Application.Current.MainPage.DisplayAlert(LOC_Localizations.getLabel("attenzioneString"), LOC_Localizations.getLabel("pleaseSelectAnotherNetwork"), LOC_Localizations.getLabel("Ok"));
            }
        }

        #region ScanCommand
        public ICommand ScanCommand { protected set; get; }
        /// <summary>
        /// Starts a new scan; the command is always enabled, so a tap during a scan starts another
        /// one.
        /// </summary>
        protected void ExecuteScanCmd()
        {
            WaitScanAsync();
        }
        #endregion
    }
}
