/*
 * Two view models for a black-box device menu, both talking to the device through App.modbus. The
 * lite one reads the RFID key and state in the background on construction. Its commands open
 * accelerometer, Wi-Fi network and telemetry pages, it writes the RFID enable or disable value
 * when "StartTimerSIM" arrives, and it handles logout and back. MenuBlackBoxViewModel adds a timer
 * that reads the connection state every 5 s while Wi-Fi or Bluetooth is connected. It also adds
 * Wi-Fi, SIM and debug commands that drop the link and stop that timer before opening their pages.
 * Loading is shared: each read or write sets it while it works, and every command's canExecute
 * returns !Loading.
 */
using System.Windows.Input;
using Zennelix.Interface;
using Zennelix.Models;
using Plugin.Connectivity;
using Xamarin.Forms;
using System;
using System.Net.Sockets;
using Zennelix.Views;
using System.Threading.Tasks;
using static Zennelix.Constants;
using Xamarin.Essentials;
using Zennelix.BlackBoxPages;


namespace Zennelix.ViewModels
{
    public class MenuBlackBoxLiteViewModel : BBoxViewModel
    {
        protected Task keyTask;
        protected int? nameDevice;

        #region RFID VARIABLE
        /// <summary>
        /// blackBoxStatoRFID holds the raw value read from the device; StatoRFID is derived from it
        /// in the setter.
        /// </summary>
        protected int blackBoxStatoRFID, keyRFID;
        protected bool statoRFID;
        public int BlackBoxStatoRFID
        {
            get { return blackBoxStatoRFID; }
            set
            {
                if (value != blackBoxStatoRFID)
                {
                    blackBoxStatoRFID = value;
                    // Convert.ToBoolean on an int gives false only for 0, so 0 gives false and 1
                    // or 2 give true; both notifications are raised after it.
                    StatoRFID = Convert.ToBoolean(blackBoxStatoRFID);
                    OnPropertyChanged("BlackBoxStatoRFID");
                    OnPropertyChanged("StatoRFID");
                }
            }
        }
        /// <summary>
        /// True only when Bluetooth is connected and the connection type is not Wi-Fi. These
        /// visibility getters read App state on every call, and nothing in this class raises
        /// PropertyChanged for them, so a bound view sees a change only when it reads them again.
        /// </summary>
        public bool WifiNetworkCmdVisible
        {
            get
            {
                if (App.connectionType != ConnectionType.WIFI_CONN && App.BleConnected)
                    return true;
                else
                    return false;
            }
        }
        public int KeyRFID
        {
            get { return keyRFID; }
            set
            {
                if (value != keyRFID)
                {
                    keyRFID = value;
                    OnPropertyChanged("KeyRFID");
                }
            }
        }
        public bool StatoRFID
        {
            get { return statoRFID; }
            set
            {
                if (value != statoRFID)
                {
                    statoRFID = value;
                    OnPropertyChanged("StatoRFID");
                }
            }
        }
        public bool WifiCmdVisible
        {
            get
            {
                if (App.connectionType == ConnectionType.WIFI_CONN)
                    return true;
                else
                    return false;
            }
        }
        public bool BluetoothCmdVisible
        {
            get
            {
                if (App.BleConnected)
                    return true;
                else
                    return false;
            }
        }
        #endregion

        #region BLACKBOX VARIABLE
        protected int BBoxMatricola;

        protected int? blackBoxStatoConnessione;
        public int? BlackBoxStatoConnessione
        {
            get { return blackBoxStatoConnessione; }
            set
            {
                if (blackBoxStatoConnessione != value)
                {
                    blackBoxStatoConnessione = value;
                    OnPropertyChanged("BlackBoxStatoConnessione");
                    OnPropertyChanged("BlackBoxStatoConn");
                }
            }
        }
        /// <summary>
        /// Shows "-" until a connection state has been read, otherwise the number as text; its
        /// notification is raised by BlackBoxStatoConnessione's setter.
        /// </summary>
        public string BlackBoxStatoConn
        {
            get
            {
                if (blackBoxStatoConnessione == null)
                    return "-";
                else
                    return blackBoxStatoConnessione.Value.ToString();
            }
        }
        #endregion

        /// <summary>
        /// Passed to the accelerometer, Wi-Fi network and telemetry pages. MenuBlackBoxViewModel
        /// sets it to false after this constructor has run, and only the page commands read it,
        /// later.
        /// </summary>
        protected bool isLite = true;

        public MenuBlackBoxLiteViewModel(int matricola, int? nameDev = null) : base(matricola, false)
        {
            nameDevice = nameDev;
            BBoxMatricola = matricola;

            // Loading is set before the background read starts, so the commands' canExecute is
            // false from the start.
            Loading = true;
            // StartNew with an async method yields a Task<Task>. keyTask completes when getKey
            // reaches its first await, not when the reads finish.
            keyTask = Task.Factory.StartNew(() => getKey());

            #region COMMANDS
            AccelerometroCommand = new Command(
                       execute: () =>
                       {
                           ExecuteAccelerometroCmd();
                       },
                       canExecute: () =>
                       {
                           return !Loading; // Code to determine if this command can execute                
                       }
                   );
            TelemetryCommand = new Command(
               execute: () =>
               {
                   ExecuteTelemtryCmd();
               },
               canExecute: () =>
               {
                   return !Loading; // Code to determine if this command can execute                
               }
           );

            WifiNetworkCommand = new Command(
               execute: () =>
               {
                   ExecuteWifiNetworkCmd();
               },
               canExecute: () =>
               {
                   return !Loading; // Code to determine if this command can execute                
               }
           );

            // Any sender of "StartTimerSIM" triggers ExecuteSwitchRFIDCmd, which writes according
            // to the current StatoRFID; virtual dispatch runs the derived override in
            // MenuBlackBoxViewModel.
            MessagingCenter.Subscribe<object>(this, "StartTimerSIM", (sender) =>
            {
                ExecuteSwitchRFIDCmd();
            });

            #endregion

        }

        public bool firstTime = true;
        /// <summary>
        /// Clears Loading and drops the link, swallowing any error from the disconnection; the
        /// derived class overrides this to stop its timer too.
        /// </summary>
        public virtual void disappear()
        {
            Loading = false;
            try
            {
                disconnect();
            }
            catch { }

        }

        /// <summary>
        /// The state read runs only after the key read succeeds; if either throws, the values not
        /// yet read keep their earlier values.
        /// </summary>
        protected async Task getKey()
        {
            // If either read throws, the failure is shown and Loading is reset all the same, so the
            // commands stay usable.
            Loading = true;

            try
            {
                KeyRFID = await App.modbus.sendCommandReadInt32(BufferData.keyRFID);
                BlackBoxStatoRFID = await App.modbus.sendCommandReadInt16(BufferData.statoRFID);
            }
            catch
            {
                showConnectionError();
            }

            Loading = false;
        }
        public ICommand AccelerometroCommand { get; protected set; }
        protected void ExecuteAccelerometroCmd()
        {
            // Loading stays true after the page is pushed, because this method does not reset it;
            // the push itself is not awaited. The two methods below work the same way.
            Loading = true;
            Xamarin.Forms.Application.Current.MainPage.Navigation.PushModalAsync(new Zennelix.Views.BlackBoxPages.AccelerometroBlackBox(BBoxMatricola,isLite));
        }
        public ICommand WifiNetworkCommand { get; protected set; }
        protected void ExecuteWifiNetworkCmd()
        {
            Loading = true;
            Xamarin.Forms.Application.Current.MainPage.Navigation.PushModalAsync(new Zennelix.Views.BlackBoxPages.WifiNetworkBlackBox(BBoxMatricola, isLite));
        }
        public ICommand TelemetryCommand { get; protected set; }
        protected void ExecuteTelemtryCmd()
        {
            Loading = true;
            Xamarin.Forms.Application.Current.MainPage.Navigation.PushModalAsync(new Zennelix.Views.BlackBoxPages.TelemetriaBlackBox(BBoxMatricola, isLite));
        }
        public virtual async void ExecuteSwitchRFIDCmd()
        {
            Loading = true;

            // StatoRFID true selects the enable write, false the disable write; the new state is
            // not read back from the device here.
            if (this.StatoRFID)
            {
                try
                {
                    // A failure of either write is shown on the main thread, and Loading is reset
                    // below.
                    await App.modbus.sendCommandWriteInt16(BufferData.statoRFIDEnableWrite);
                    Loading = false;
                }
                catch { showConnectionError(); }
            }
            else
            {
                try
                {
                    await App.modbus.sendCommandWriteInt16(BufferData.statoRFIDDiseableWrite);
                }
                catch { showConnectionError(); }
            }
            Loading = false;
        }

        /// <summary>
        /// A failed board read or write, shown on the main thread without waiting for the answer.
        /// </summary>
        protected void showConnectionError()
        {
            // The alert is queued on the main thread and this method returns at once.
            Device.BeginInvokeOnMainThread(async () => await App.Current.MainPage.DisplayAlert(LOC_Localizations.getLabel("attenzioneString"), LOC_Localizations.getLabel("connectionErrorPleaseRetry"), LOC_Localizations.getLabel("Ok")));
        }

        /// <summary>
        /// After the user confirms, "Logout" is sent under the LogoutCommandViewModel type, so only
        /// subscribers registered for that type get it. disconnect runs through virtual dispatch,
        /// every modal page is popped without animation, and the main page becomes LoginUser.
        /// </summary>
        protected override async void ExecuteLogoutCmd()
        {
            #region Logout
            if (await App.Current.MainPage.DisplayAlert(LOC_Localizations.getLabel("attenzioneString"), LOC_Localizations.getLabel("sicuroDiVolerUscireString"), LOC_Localizations.getLabel("Si"), LOC_Localizations.getLabel("No")))
            {
                MessagingCenter.Send<LogoutCommandViewModel>(this, "Logout");
                disconnect();
                while (App.Current.MainPage.Navigation.ModalStack.Count > 0)
                {
                    await App.Current.MainPage.Navigation.PopModalAsync(false);
                }
                Xamarin.Forms.Application.Current.MainPage = new LoginUser();
            }
            #endregion
        }
        /// <summary>
        /// Uses App.modbus.disconnect rather than the overridable disconnect, then sends
        /// "StartSensing" before the base back navigation.
        /// </summary>
        protected override async void ExecuteBackCmd()
        {
            App.modbus.disconnect();
            MessagingCenter.Send(this, "StartSensing");
            base.ExecuteBackCmd();
        }

        /// <summary>
        /// Overridden in MenuBlackBoxViewModel to stop its timer before dropping the link.
        /// </summary>
        protected virtual void disconnect()
        {
            App.modbus.forceDisconnection();
        }
    }

    public class MenuBlackBoxViewModel : MenuBlackBoxLiteViewModel
    {
        /// <summary>
        /// Polls the connection state through refreshSimCard. Change(-1, -1) stops it and
        /// Change(2000, 5000) restarts it after 2 s.
        /// </summary>
        protected System.Threading.Timer timer;
        public MenuBlackBoxViewModel(int matricola, int? nameDev = null) : base(matricola, nameDev)
        {
            // The first poll comes 5 s after construction, then one every 5 s.
            timer = new System.Threading.Timer(refreshSimCard, "Running", 5000, 5000);

            #region COMMANDS
            WifiCommand = new Command(
                   execute: () =>
                   {
                       ExecuteWifiCmd();
                   },
                   canExecute: () =>
                   {
                       return !Loading; // Code to determine if this command can execute                
                   }
               );
            SimCommand = new Command(
               execute: () =>
               {
                   ExecuteSimCmd();
               },
               canExecute: () =>
               {
                   return !Loading; // Code to determine if this command can execute                
               }
           );

            DebugCommand = new Command(
               execute: () =>
               {
                   ExecuteDebugCmd();
               },
               canExecute: () =>
               {
                   return !Loading; // Code to determine if this command can execute                
               }
           );

            #endregion

            // Set after the base constructor, so the pages this view model opens get false.
            isLite = false;


        }

        /// <summary>
        /// Stops the timer before dropping the link; the timer call sits outside the try, and only
        /// the disconnection error is swallowed.
        /// </summary>
        public override void disappear()
        {
            timer.Change(-1, -1);
            Loading = false;
            try
            {
                App.modbus.forceDisconnection();
            }
            catch { }

        }

        private async void refreshSimCard(Object state)
        {
            // Polls only while a Wi-Fi or Bluetooth connection exists; otherwise the tick does
            // nothing and Loading is left as it is.
            if (App.connectionType == ConnectionType.WIFI_CONN || App.BleConnected)
            {
                try
                {
                    // This runs on a thread-pool thread, so Loading and BlackBoxStatoConnessione
                    // raise PropertyChanged off the UI thread. A failed read is ignored, and
                    // Loading is reset so the commands stay usable.
                    Loading = true;
                    //ogni 5 secondi

                    //StatoConnessione
                    BlackBoxStatoConnessione = await App.modbus.sendCommandReadInt16(BufferData.StatoConnessione);
                    Loading = false;
                }
                catch (Exception) { Loading = false; }
            }
        }

        public ICommand WifiCommand { get; protected set; }
        protected void ExecuteWifiCmd()
        {
            // Drops the link and stops polling before the page opens, and nothing here restarts
            // the timer; Loading stays true. The SIM and debug commands below follow the same
            // order, and the debug page also gets true.
            App.modbus.forceDisconnection();
            timer.Change(-1, -1);
            Loading = true;
            Xamarin.Forms.Application.Current.MainPage.Navigation.PushModalAsync(new Zennelix.Views.BlackBoxPages.WiFiBlackBox(BBoxMatricola));
        }

        public ICommand SimCommand { get; protected set; }
        protected void ExecuteSimCmd()
        {
            App.modbus.forceDisconnection();
            timer.Change(-1, -1);
            Loading = true;
            Xamarin.Forms.Application.Current.MainPage.Navigation.PushModalAsync(new Zennelix.Views.BlackBoxPages.SimBlackBox(BBoxMatricola));
        }

        public ICommand DebugCommand { get; protected set; }
        protected void ExecuteDebugCmd()
        {
            App.modbus.forceDisconnection();
            timer.Change(-1, -1);
            Loading = true;
            Xamarin.Forms.Application.Current.MainPage.Navigation.PushModalAsync(new Zennelix.Views.BlackBoxPages.DebugBlackBox(BBoxMatricola, true));
        }

        public override async void ExecuteSwitchRFIDCmd()
        {
            Loading = true;

            if (this.StatoRFID)
            {
                try
                {
                    // disconnect() here also stops the timer. After the write, polling restarts 2
                    // s later and repeats every 5 s, whether the write succeeded or not; a failed
                    // write is shown.
                    disconnect();
                    try
                    {
                        await App.modbus.sendCommandWriteInt16(BufferData.statoRFIDEnableWrite);
                        Loading = false;
                        timer.Change(2000, 5000);
                    }
                    catch
                    {
                        showConnectionError();
                        timer.Change(2000, 5000);
                    }
                }
                catch (Exception e) { throw e; }
            }
            else
            {
                // The disable branch only stops the timer and keeps the connection open before
                // writing.
                try
                {
                    timer.Change(-1, -1);
                    try
                    {
                        await App.modbus.sendCommandWriteInt16(BufferData.statoRFIDDiseableWrite);
                        timer.Change(2000, 5000);
                    }
                    catch
                    {
                        showConnectionError();
                        timer.Change(2000, 5000);
                    }
                }
                catch (Exception e) { throw e; }
            }
            // Reached in both branches whatever the write's outcome, so Loading is cleared unless
            // an exception escapes.
            Loading = false;
        }

        /// <summary>
        /// Stops the timer first, then forces the link closed.
        /// </summary>
        protected override void disconnect()
        {
            timer.Change(-1, -1);
            App.modbus.forceDisconnection();
        }

    }


}
