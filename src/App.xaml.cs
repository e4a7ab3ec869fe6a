/*
 * Starts the app by reading the embedded config.json into static settings and opening the SQLite
 * database through a platform service. It then creates the local tables, loads settings, models
 * and machines into DataFile.Instance, and picks the first page. Static fields such as
 * connectionType, modbus and database are shared across the app. connectionType is set by the
 * connectivity handler and OnResume, and it gates the timer-driven upload of locally stored
 * maintenance interventions and their photos. Firebase events store the push token and turn
 * incoming pushes into local notifications.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Zennelix.Models;
using SQLite;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;
using Plugin.Permissions;
using Zennelix.XamarinModBus;
using System.Diagnostics;
using Plugin.BLE;
using Plugin.Media;
using Zennelix.Interface;
using Plugin.Connectivity;
using Xamarin.Essentials;
using Plugin.FirebasePushNotification;
using Zennelix.Language;
using System.Globalization;

namespace Zennelix
{
    public partial class App : Application
    {

        /// <summary>
        /// GoogleAPIEnable, IsCommercial, Version and typeApp keep these defaults only until
        /// config.json is read; Title is overwritten only by initializeApp, not by the constructor.
        /// </summary>
        public static bool GoogleAPIEnable = true;
        public static bool IsCommercial = false;

        public static Constants.AppType typeApp = Constants.AppType.Zennelix;

        public static string Title = "Zennelix";
        public static double Version = 1.3;

        public static bool BleConnected = false;

        /// <summary>
        /// Address and port of the device reached over a Wi-Fi ModBus link; OnResume also compares
        /// IP with modbus.getRemoteAddress() to decide whether the current Wi-Fi is that device.
        /// </summary>
        public static string IP = "192.168.222.1";
        public static int PORT = 5555;

        /// <summary>
        /// Shared connection state, starting at NONE; written by HandleConnectivityChanged and
        /// OnResume, and uploadIntervention posts only while it is DATA_CONN.
        /// </summary>
        public static Constants.ConnectionType connectionType = Constants.ConnectionType.NONE;
        public interface ICultureInfo
        {
            CultureInfo CurrentCulture { get; set; }
            CultureInfo CurrentUICulture { get; set; }
        }

        public static CultureInfo culture;
        /// <summary>
        /// Drives uploadIntervention; it is created only when IsCommercial is false, so it stays
        /// null otherwise.
        /// </summary>
        Timer interventionUploadTimer;
        /// <summary>
        /// A count of one makes this an async lock held for the whole of each upload pass.
        /// </summary>
        readonly SemaphoreSlim uploadGate = new SemaphoreSlim(1, 1);
        
        /// <summary>
        /// ModBus link to the machine; null until HandleConnectivityChanged assigns a Bluetooth LE
        /// or Wi-Fi implementation.
        /// </summary>
        public static IModBus modbus;

        /// <summary>
        /// Single synchronous connection used by all table setup, the startup loads and the upload
        /// pass.
        /// </summary>
        public static SQLiteConnection database;
        public static Configuration.AppConfig appConfig;

        /// <summary>
        /// Latest Firebase push token, replaced on each refresh event.
        /// </summary>
        public static string token;

        /// <summary>
        /// Copies config.json into the statics, including Title, without constructing App; the
        /// resource name must match the embedded file, since a null resource stream makes the
        /// StreamReader throw.
        /// </summary>
        public static void initializeApp()
        {
            using (var stream = new System.IO.StreamReader(typeof(App).GetTypeInfo().Assembly
                    .GetManifestResourceStream("Zennelix.Configuration.config.json")))
            {
                appConfig = Newtonsoft.Json.JsonConvert.DeserializeObject<Configuration.AppConfig>(stream.ReadToEnd());

                Version = appConfig.version;
                Connection.urlAPI = appConfig.connectionUrl;
                IsCommercial = appConfig.isCommercial;
                GoogleAPIEnable = appConfig.googleAPIEnable;
                Title = appConfig.title;

                // A type string matching none of the cases leaves typeApp unchanged.
                switch (appConfig.type)
                {
                    case "Zennelix":
                        typeApp = Constants.AppType.Zennelix;
                    	break;
                    case "Drarevex":
                        typeApp = Constants.AppType.Drarevex;
                    	break;
                    case "Telvolor":
                        typeApp = Constants.AppType.Telvolor;
    					break;
                }
            }
        }

		/// <summary>
		/// The order matters: config first, then the database, and all table setup and loads must
		/// finish before DataFile.Instance.settings is read to choose the first page.
		/// </summary>
		public App()
		{
			using (var stream = new System.IO.StreamReader(typeof(App).GetTypeInfo().Assembly
                    .GetManifestResourceStream("Zennelix.Configuration.config.json")))
            {
                appConfig = Newtonsoft.Json.JsonConvert.DeserializeObject<Configuration.AppConfig>(stream.ReadToEnd());

                Version = appConfig.version;
                Connection.urlAPI = appConfig.connectionUrl;
                IsCommercial = appConfig.isCommercial;
                GoogleAPIEnable = appConfig.googleAPIEnable;

                switch (appConfig.type)
                {
                    case "Zennelix":
                        typeApp = Constants.AppType.Zennelix;
                    	break;
                    case "Drarevex":
                        typeApp = Constants.AppType.Drarevex;
                    	break;
                    case "Telvolor":
                        typeApp = Constants.AppType.Telvolor;
    					break;
                }
            }

			database = DependencyService.Get<Interface.IDatabaseConnection>().DbConnection();
			var dbAsync = new SQLiteConnection(database.DatabasePath, true);
			
			// These async methods contain no await, so each runs to completion during its own
			// call, in the order listed; WaitAll then returns once all are done, and settings are
			// loaded before the check below.
			Task.WaitAll(
				createUser(),
				getModels(),
				getSettings(),
				createParametriMacchina(),
				getFlotta(),
				createUserRelation(),
				createCantieri(),
				createCantieriNet(),
				createInterventi()
				);

			if(!IsCommercial){
				// The first pass runs at once (due time 0) and then every 120000 ms, that is every
				// two minutes; the "Running" state is handed to uploadIntervention but not read
				// there.
				interventionUploadTimer = new Timer(uploadIntervention, "Running", 0, 120000);

				// Any sender can force an immediate pass, because the due time is reset to 0 while
				// the two-minute period is kept.
				MessagingCenter.Subscribe<Object>(this, "StartTimerIntervention", (sender) => {
						interventionUploadTimer.Change(0, 120000);
				});

			}

            // If FirstLoginFatto is true, the saved language is restored and LoadingPage opens;
            // otherwise the user picks a language first.
            if (DataFile.Instance.settings.FirstLoginFatto)
            {
                try
                {
                    // CultureInfo throws for a null or unknown culture name, and in that case
                    // en-GB is used.
                    AppResources.Culture = new CultureInfo(DataFile.Instance.settings.Language);
                }
                catch (Exception)
                {
                    AppResources.Culture = new CultureInfo("en-GB");
                }

                MainPage = new Views.LoadingPage();

            }
            else {

                MainPage = new Views.LanguagePage();

            }

			// These handlers keep token current and show each data push as a local notification.
			CrossFirebasePushNotification.Current.OnTokenRefresh += Current_OnTokenRefresh;
            CrossFirebasePushNotification.Current.OnNotificationReceived += Current_OnNotificationReceived;
			

        }

		private void Current_OnNotificationReceived(object source, FirebasePushNotificationDataEventArgs e)
		{
			var notificationManager = DependencyService.Get<INotificationManager>();
			// A missing key gives an empty string, while a key present with a null value gives
			// null; for example, a push carrying only body shows that body under an empty title.
			string message = e.Data.TryGetValue("body", out var body) ? body?.ToString() : "";
			string title = e.Data.TryGetValue("title", out var head) ? head?.ToString() : "";
			notificationManager.SendNotification(title, message);
		}

		private void Current_OnTokenRefresh(object source, FirebasePushNotificationTokenEventArgs e)
		{
			token = e.Token;
		}

		/// <summary>
		/// Posts every saved intervention that has no server id, then posts its photos. When
		/// connectionType is not DATA_CONN nothing is sent, but the gate is still taken and
		/// released.
		/// </summary>
		private async void uploadIntervention(Object state){

			// One pass at a time: a pass forced while another runs waits for it, then reads only what
			// is still unsent, so no record is posted twice.
			await uploadGate.WaitAsync();
			if(connectionType == Constants.ConnectionType.DATA_CONN)
                {
				// A null RIM_Id means the server has not yet accepted the record, which is what
				// marks it as unsent.
				var rimList = database.Table<RIM_Registrazione_Intervento_Manutenzione>().Where(x => x.RIM_Id == null).ToList();

				foreach(RIM_Registrazione_Intervento_Manutenzione rim in rimList){
					int? val = await API.Instance.PostMainteinance(rim);
					// A null reply leaves RIM_Id null, so the same record is tried again on the
					// next pass.
					if(val != null){
                            
						// Storing the server id at once marks the record as sent for every later
						// pass.
						rim.RIM_Id = val;
						database.Update(rim);

						// Photos are found through the local key RIM_Local but are posted with the
						// server id just received.
						List<RII_RIM_Image> images = database.Table<RII_RIM_Image>().Where(x => x.RII_RIM_Id_Local == rim.RIM_Local).ToList();

						foreach(RII_RIM_Image img in images){
							val = await API.Instance.PostMainteinancePhoto(img, rim.RIM_Id.Value);
							// The returned photo id is stored as given, including null.
							img.RIA_Id = val;
							database.Update(img);
						}
					}
				}
				}
			uploadGate.Release();

		}

        private async Task createUser()
        {

			database.CreateTable<LOCAL_Language>();
			database.CreateTable<AUS_Users>();
            
        }
        /// <summary>
        /// Makes sure at least one LOCAL_Settings row exists, inserting a default-constructed row
        /// on a fresh database, and uses the first row as the app settings.
        /// </summary>
        private async Task getSettings()
        {
            database.CreateTable<LOCAL_Settings>();

			// Fetch Settings
			if(database.Table<LOCAL_Settings>().ToList().Count == 0){
				var localSettings = new LOCAL_Settings();
				database.Insert(localSettings);
				}
			
			var listSettings = database.Table<LOCAL_Settings>().ToList();
            DataFile.Instance.settings = listSettings[0];
        }
        /// <summary>
        /// Loads all models and attaches their macro model and image by foreign key; Get throws
        /// when no row has that key, the exception is ignored, and the property stays unset.
        /// </summary>
        private async Task getModels()
        {
            database.CreateTable<MDL_Modelli>();
			var modelsLists = database.Table<MDL_Modelli>().ToList();

			foreach (var model in modelsLists) {
				if (model.MDL_MCM_Id != null) {
                    try{
						model.MCM_MacroModelli = database.Get<MCM_MacroModelli>(model.MDL_MCM_Id.Value);
                    }catch(Exception){}
				}

				if (model.MDL_MDI_Id != null) {
					try
					{
						model.MDI_ModelImage = database.Get<MDI_ModelImage>(model.MDL_MDI_Id.Value);
					}
					catch (Exception) { }
				}
			}
   			

			// DataFile receives the list with whatever links were resolved above.
			DataFile.Instance.modelliBase64Lists = modelsLists;
        }
        private async Task createParametriMacchina()
        {

            // Create Table if not exist
            database.CreateTable<PMC_ParametriMacchina>();
        }

        /// <summary>
        /// Loads the whole machine table into DataFile.Instance.machinesLists.
        /// </summary>
        private async Task getFlotta()
        {
			database.CreateTable<MCC_RGL_Machines>();
			DataFile.Instance.machinesLists = database.Table<MCC_RGL_Machines>().ToList();

        }

        private async Task createUserRelation()
        {

            // Create Table if not exist
            database.CreateTable<URE_UserRelations>();

        }

        /// <summary>
        /// An error from table creation is caught and kept only in a local variable, so startup
        /// continues.
        /// </summary>
        private async Task createCantieri()
        {

            // Create Table if not exist
            try
            {
                database.CreateTable<CAN_Cantiere>();
            }catch(Exception ex)
            {
                var error = ex.Message;
            }

        }

        private async Task createCantieriNet()
        {

            // Create Table if not exist
            try
            {
                database.CreateTable<WFC_WiFiCantiere>();
            }
            catch (Exception ex)
            {
                var error = ex.Message;
            }

        }

        /// <summary>
        /// Creates both tables that uploadIntervention reads and updates.
        /// </summary>
        private async Task createInterventi()
        {

            // Create Table if not exist
            try
            {
                database.CreateTable<RIM_Registrazione_Intervento_Manutenzione>();
                database.CreateTable<RII_RIM_Image>();
            }
            catch (Exception ex)
            {
                var error = ex.Message;
            }

        }

		/// <summary>
		/// The connectivity handler is attached only here, so DATA_CONN can only be set after a
		/// connectivity change event fires.
		/// </summary>
		protected override void OnStart()
        { 
            // On Start
            // Handle when your app starts

            CrossConnectivity.Current.ConnectivityChanged += HandleConnectivityChanged;
        }

		/// <summary>
		/// Classifies the network: if the internet is reachable the state is DATA_CONN; otherwise
		/// the Wi-Fi is tested as the device's own link at IP and PORT. Any exception gives NONE.
		/// </summary>
		void HandleConnectivityChanged(object sender, Plugin.Connectivity.Abstractions.ConnectivityChangedEventArgs e)
        {
            try
            {
                if (e.IsConnected)
                {

                    if (CrossConnectivity.Current != null && CrossConnectivity.Current.IsConnected)
                    {
                        // The check may take up to 5000 ms, but only 500 ms are waited, so a
                        // slower answer counts as unreachable; for example, a reply after 800 ms
                        // leads to the Wi-Fi branch.
                        var reachableTask = CrossConnectivity.Current.IsRemoteReachable("google.com", 80, 5000);
                        if (reachableTask.Wait(500) && reachableTask.Result)
                        {
                            Debug.WriteLine("Data connected");
                            connectionType = Constants.ConnectionType.DATA_CONN;
                            // With internet access, ModBus switches to Bluetooth LE only when the
                            // adapter is present and switched on; otherwise modbus keeps its
                            // previous value.
                            if (CrossBluetoothLE.Current.IsAvailable && CrossBluetoothLE.Current.IsOn)
                            {
                                modbus = new BleModBus();

                            }
                        }
                        else
                        {
                            Debug.WriteLine("Wifi connected");

                            // A new WifiModBus replaces any earlier link before it is checked, so
                            // modbus is assigned even when the result is NONE.
                            modbus = new WifiModBus(IP, PORT);
                            if (modbus.checkConnection(true))
                                connectionType = Constants.ConnectionType.WIFI_CONN;
                            else //C'è Wifi ma non è il nostro o non è collegato
                                connectionType = Constants.ConnectionType.NONE;
                        }

                    }
                    else
                    {
                        Debug.WriteLine("No internet");
                        connectionType = Constants.ConnectionType.NONE;
                    }
                }
                else
                    connectionType = Constants.ConnectionType.NONE;
            }
            catch
            {
                connectionType = Constants.ConnectionType.NONE;
            }
        }

		/// <summary>
		/// Telemetry stops whenever the app sleeps, but OnResume restarts it only on a data
		/// connection.
		/// </summary>
		protected override void OnSleep()
        {
			MessagingCenter.Send<Object>(this, "StopTelemetry");
            // Handle when your app sleeps
        }

		protected override void OnResume()
        {
            // Handle when your app resumes

			// CHECK Internet and WIFI or Connection

			if (CrossConnectivity.Current != null && CrossConnectivity.Current.IsConnected)
			{
                if (connectionType == Constants.ConnectionType.DATA_CONN)
                {
					MessagingCenter.Send<Object>(this, "StartTelemetry");
                }
                else
                {
                    // modbus is still null if no connectivity event has assigned it; calling
                    // getRemoteAddress on it then throws, and the catch below sets NONE.
                    try
                    {
                        //C'è Wifi e risulta giusto
                        if (IP == modbus.getRemoteAddress())
                        {
                            connectionType = Constants.ConnectionType.WIFI_CONN;
                        }
                        else //C'è Wifi ma non è il nostro o non è collegato
                            connectionType = Constants.ConnectionType.NONE;
                    }
                    catch
                    {
                        connectionType = Constants.ConnectionType.NONE;
                    }
                }
            }
            else
            {
                Debug.WriteLine("No internet");
                connectionType = Constants.ConnectionType.NONE;
            }
        }
    }
}
