/*
 * Reads a device's SIM identifier and APN settings over Modbus, shows them on labels, and writes
 * edited APN values back. The constructor starts the read without awaiting it, and the send button
 * stays disabled while a read or write is in progress. Tapping the URL, username or password row
 * opens one shared popup entry and sets the matching flag. The popup's confirm handler copies the
 * entry text to the flagged label, and the send handler encodes the three labels into fixed-width
 * fields for the device.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Zennelix.BlackBoxPages;
using Zennelix.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zennelix.Views.BlackBoxPages {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SimBlackBox : GenericPage {

        public string BlackBoxUrlApn { get; set; }
        /// <summary>
        /// Each flag marks the label that the shared popup entry is editing. The confirm and close
        /// handlers clear all three together.
        /// </summary>
        public bool apnBool = false;
        public bool usernameBool = false;
        public bool passwordBool = false;
        /// <summary>
        /// The send button is disabled before the read starts, so nothing can be written until the
        /// values have loaded. The read is not awaited, so the constructor returns while it runs.
        /// </summary>
        public SimBlackBox(int BBoxMatricola) {
            InitializeComponent();
            bottoneInvia.IsEnabled = false;
            BindingContext = new ViewModels.BBoxViewModel(BBoxMatricola);
            getAsyncBlackBox();
            // Each tap fills the popup with the row's current text, which may be the "-"
            // placeholder, and flags that row as the target.
            apnGRID.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => {
                CustomPicker.IsVisible = true;
                customEntry.Text = urlAPNLabel.Text;
                apnBool = true;
            }), NumberOfTapsRequired = 1 });

            usernameGRID.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => {
                CustomPicker.IsVisible = true;
                customEntry.Text = usernameAPNLabel.Text;
                usernameBool = true;
            }), NumberOfTapsRequired = 1 });

            passwordGRID.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => {
                CustomPicker.IsVisible = true;
                customEntry.Text = passwordAPNLabel.Text;
                passwordBool = true;
            }), NumberOfTapsRequired = 1 });
        }

        /// <summary>
        /// The retry argument allows exactly one full restart when the read throws on Wi-Fi; the
        /// restarted call passes false.
        /// </summary>
        private async void getAsyncBlackBox(bool retry = true) {
            loading.IsVisible = true;
            bottoneInvia.IsEnabled = !loading.IsVisible;
            try {
                if (App.connectionType == Constants.ConnectionType.WIFI_CONN || App.BleConnected) {
                    // A null result is retried once. If the APN is still null, the "no more
                    // available" message is shown.
                    byte[] APN = await App.modbus.sendCommandReadWord(BufferData.APN, 450);

                    if (APN == null) {
                        APN = await App.modbus.sendCommandReadWord(BufferData.APN, 450);
                    }
                    byte[] ICCID = await App.modbus.sendCommandReadWord(BufferData.ICCID, 450);

                    if (ICCID == null) {
                        ICCID = await App.modbus.sendCommandReadWord(BufferData.ICCID, 450);
                    }

                    // The SIM identifier is taken from the first 19 bytes. A missing reply or 19
                    // zero bytes hides the SIM row instead of showing an empty value.
                    if (ICCID == null || ICCID.Take(19).All(x => x == 0)) {
                        //Non trovato nessuna sim
                        ICCIDsimGRID.IsVisible = false;
                    } else {
                        ICCIDLabel.Text = returnString(Encoding.UTF8.GetString(ICCID, 0, 19));
                    }

                    if (APN != null) {
                        // The APN buffer holds three zero-padded fields: URL in bytes 0–39,
                        // username in 40–59 and password in 60–79. A buffer shorter than 80 bytes
                        // makes GetString throw, which the catch block handles.
                        var url = returnString(Encoding.UTF8.GetString(APN, 0, 40));
                        var username = returnString(Encoding.UTF8.GetString(APN, 40, 20));
                        var password = Encoding.UTF8.GetString(APN, 60, 20);
                        // The cleaned password is stored in the shared DataFile instance. The
                        // emptiness test for the label uses that cleaned value.
                        DataFile.Instance.BlackBoxWIFIPASSWORD = returnString(password);
                        usernameAPNLabel.Text = username == string.Empty ? "-" : username;
                        passwordAPNLabel.Text = DataFile.Instance.BlackBoxWIFIPASSWORD == string.Empty ? "-" : password;
                        urlAPNLabel.Text = url == string.Empty ? "-" : url;
                    } else {
                        showMessage(LOC_Localizations.getLabel("WifiConnectionNoMoreAvailable"));
                    }

                } else {
                    showMessage(LOC_Localizations.getLabel("WifiConnectionNoMoreAvailable"));
                }
                loading.IsVisible = false;
                bottoneInvia.IsEnabled = !loading.IsVisible;
            } catch (Exception) {
                // Outside Wi-Fi, any exception is reported as a connection change and the read is
                // not retried.
                if (App.connectionType != Constants.ConnectionType.WIFI_CONN) {
                    showMessage(LOC_Localizations.getLabel("NetworkConnectionChanged"));
                    loading.IsVisible = false;
                    bottoneInvia.IsEnabled = !loading.IsVisible;
                } else if (retry) {
                    // On Wi-Fi a failure restarts the whole read once. The loading indicator stays
                    // up and the send button stays disabled until that pass ends.
                    getAsyncBlackBox(false);
                } else {
                    // A second failure clears the loading indicator and shows the failure; sending
                    // stays disabled, as the values were not read.
                    showMessage(LOC_Localizations.getLabel("WifiConnectionNoMoreAvailable"));
                    loading.IsVisible = false;
                }
            }
        }

        public string returnString(string testo) {
            // Removes every character that is not a printable ASCII character other than the space,
            // including the zero padding of fixed-width fields. For example, "ab-c @d" followed by
            // zero bytes becomes "ab-c@d".
            return Regex.Replace(testo, @"[^\x21-\x7E]+", "");
        }

        /// <summary>
        /// Any non-empty entry text replaces the flagged label's text. An empty entry leaves the
        /// label unchanged. The popup closes and all flags reset in either case.
        /// </summary>
        void ModificaButton_Clicked(object sender, EventArgs e) {
            if (usernameBool) {
                string newUsername = customEntry.Text;
                // For example, the text "a" passes because it is not empty, while "" fails both
                // tests.
                if (newUsername.Length > 1 || newUsername != string.Empty) {

                    Task.Delay(50);
                    usernameAPNLabel.Text = newUsername;

                }
            }
            if (apnBool) {
                string newUrlApn = customEntry.Text;
                if (newUrlApn.Length > 1 || newUrlApn != string.Empty) {

                    Task.Delay(50);
                    urlAPNLabel.Text = newUrlApn;

                }
            }
            if (passwordBool) {
                string newPassword = customEntry.Text;
                if (newPassword.Length > 1 || newPassword != string.Empty) {

                    Task.Delay(50);
                    passwordAPNLabel.Text = newPassword;
                }
            }
            apnBool = false;
            usernameBool = false;
            passwordBool = false;
            CustomPicker.IsVisible = false;
        }
        void ChiudiButton_Clicked(object sender, EventArgs e) {
            CustomPicker.IsVisible = false;
            apnBool = false;
            usernameBool = false;
            passwordBool = false;
        }


        /// <summary>
        /// Edits exist only in the labels until this handler encodes and writes them.
        /// </summary>
        async void BottoneInvia_Clicked(object sender, System.EventArgs e) {

            // The widths 40/20/20 match the field sizes of the read layout. A label still showing
            // the "-" placeholder of an empty field is sent empty.
            List<byte> dataToWritingAPNURL = XamarinModBus.ModBusUtility.GetBytesAsciiFromString(urlAPNLabel.Text == "-" ? string.Empty : urlAPNLabel.Text, 40);
            List<byte> dataToWritingAPNUSER = XamarinModBus.ModBusUtility.GetBytesAsciiFromString(usernameAPNLabel.Text == "-" ? string.Empty : usernameAPNLabel.Text, 20);
            List<byte> dataToWritingAPNPASSWORD = XamarinModBus.ModBusUtility.GetBytesAsciiFromString(passwordAPNLabel.Text == "-" ? string.Empty : passwordAPNLabel.Text, 20);

            loading.IsVisible = true;
            bottoneInvia.IsEnabled = !loading.IsVisible;
            try {
                if (App.connectionType == Constants.ConnectionType.WIFI_CONN || App.BleConnected) {
                    // The writes run in sequence: URL, then password, then username. If one
                    // throws, the remaining writes are skipped.
                    await App.modbus.sendCommandWriteASCIIString(BufferData.SetAPN_URL, dataToWritingAPNURL.ToArray());
                    await App.modbus.sendCommandWriteASCIIString(BufferData.SetAPN_PWD, dataToWritingAPNPASSWORD.ToArray());
                    await App.modbus.sendCommandWriteASCIIString(BufferData.SetAPN_USER, dataToWritingAPNUSER.ToArray());
                } else {
                    showMessage(LOC_Localizations.getLabel("WifiConnectionNoMoreAvailable"));
                }
            } catch (Exception) {
                // On Wi-Fi, a write exception is swallowed without a message. The loading
                // indicator and send button are still restored below.
                if (App.connectionType != Constants.ConnectionType.WIFI_CONN) {
                    showMessage(LOC_Localizations.getLabel("NetworkConnectionChanged"));
                }
            }

            // This runs after both success and failure, so the button is re-enabled after any
            // attempt.
            loading.IsVisible = false;
            bottoneInvia.IsEnabled = !loading.IsVisible;
        }
    }
}
