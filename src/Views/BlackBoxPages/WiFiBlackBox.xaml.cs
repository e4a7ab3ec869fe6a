using Zennelix.BlackBoxPages;
using Zennelix.Models;
using Zennelix.ViewModels;
using Zennelix.XamarinModBus;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zennelix.Views.BlackBoxPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WiFiBlackBox : GenericPage
    {
        public WiFiBlackBox(int BBoxMatricola)
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception e)
            {
                throw e;
            }
            // For serial 1234 the SSID shown is "WIFI-1234".
            nomeRete.Text = "WIFI-" + BBoxMatricola.ToString();
            BindingContext = new BBoxViewModel(BBoxMatricola, false);
            // This is not awaited, so the constructor returns before the password has been read.
            getAsyncBlackBox();

            //aggoiunto tap gesture su display
            wifiGrid.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    await Task.Delay(50);
                    customPicker.IsVisible = true;

                    // The editor is prefilled with the password currently shown.
                    passwordEntry.Text = passwordWIFI.Text;
                }),
                NumberOfTapsRequired = 1
            });
            //fine aggiunta gesture

        }


        private async void getAsyncBlackBox(bool retry = true)
        {


            loading.IsVisible = true;
            // The button is disabled while loading, so a send cannot overlap a read.
            bottoneInvia.IsEnabled = !loading.IsVisible;
            try
            {

                if (App.connectionType == Constants.ConnectionType.WIFI_CONN)
                {
                    // Only printable ASCII characters other than the space are kept from the device
                    // reply, so "ab-c 12" becomes "ab-c12". If nothing is left, the read is tried
                    // once more.
                    DataFile.Instance.BlackBoxWIFIPASSWORD = returnString(await App.modbus.sendCommandReadAsciiToString(BufferData.passwordWIFI));
                    if (String.IsNullOrEmpty(DataFile.Instance.BlackBoxWIFIPASSWORD))
                    {
                        DataFile.Instance.BlackBoxWIFIPASSWORD = returnString(await App.modbus.sendCommandReadAsciiToString(BufferData.passwordWIFI));
                    }
                    passwordWIFI.Text = DataFile.Instance.BlackBoxWIFIPASSWORD;
                    loading.IsVisible = false;
                    bottoneInvia.IsEnabled = !loading.IsVisible;
                }
                else
                {

                    showMessage(LOC_Localizations.getLabel("WifiConnectionNoMoreAvailable"));
                    loading.IsVisible = false;
                    bottoneInvia.IsEnabled = !loading.IsVisible;
                }

            }
            catch (Exception)
            {
                if (App.connectionType != Constants.ConnectionType.WIFI_CONN)
                {


                    showMessage(LOC_Localizations.getLabel("NetworkConnectionChanged"));
                    loading.IsVisible = false;
                    bottoneInvia.IsEnabled = !loading.IsVisible;
                }
                else if (retry)
                {
                    // While the Wi-Fi connection is still active, a failed read is retried once by
                    // starting the whole read again. The loading icon stays visible and sending
                    // stays disabled until that read ends.
                    getAsyncBlackBox(false);
                }
                else
                {
                    // A second failure clears the loading icon and shows the failure; sending stays
                    // disabled, as no password was read.
                    showMessage(LOC_Localizations.getLabel("WifiConnectionNoMoreAvailable"));
                    loading.IsVisible = false;
                }


            }


        }
        /// <summary>
        /// Strips every run of characters outside printable ASCII without the space (0x21-0x7E), so
        /// an empty result means the reply held none of them.
        /// </summary>
        private string returnString(string testo)
        {
            return System.Text.RegularExpressions.Regex.Replace(testo, @"[^\x21-\x7E]+", "");
        }

        private void ChiudiButton_Clicked(object sender, EventArgs e)
        {
            customPicker.IsVisible = false;
        }

        private async void ModificaButton_Clicked(object sender, EventArgs e)
        {
            string newPassword = passwordEntry.Text;
            // Both bounds are inclusive: lengths 8, 9 and 10 are accepted.
            if (newPassword.Length > 10 || newPassword.Length < 8)
            {
                await DisplayAlert(LOC_Localizations.getLabel("attenzioneString"), LOC_Localizations.getLabel("messaggioCaratteri") + " 8  - 10", LOC_Localizations.getLabel("OK"));
                customPicker.IsVisible = false;
            }
            else
            {
                // An accepted edit only changes the label. Nothing reaches the device until
                // BottoneInvia_Clicked.
                passwordWIFI.Text = newPassword;
                customPicker.IsVisible = false;
            }


        }

        private async void BottoneInvia_Clicked(object sender, EventArgs e)
        {
            /*
             *preparo la passWord per scriverla sui registri conunque
             */
            string password = passwordWIFI.Text;

            // 10 is the register length passed to the helper, which matches the upper bound
            // checked in ModificaButton_Clicked.
            List<byte> dataToWriting = ModBusUtility.GetBytesAsciiFromString(password, 10);
            
            loading.IsVisible = true;
            bottoneInvia.IsEnabled = !loading.IsVisible;

            try
            {

                if (App.connectionType == Constants.ConnectionType.WIFI_CONN)
                {
                    await Task.Delay(50);
                    // The notice is awaited, so the user acknowledges it before the write is sent.
                    await DisplayAlert(LOC_Localizations.getLabel("attenzioneString"), LOC_Localizations.getLabel("messaggioPostCambioPassword"), LOC_Localizations.getLabel("OK"));


                    App.modbus.sendCommandWriteASCIIString(BufferData.SetPasswordWIFI, dataToWriting.ToArray());

                }
                else
                {
                    showMessage(LOC_Localizations.getLabel("WifiConnectionNoMoreAvailable"));
                }
            }
            catch
            {
                if (App.connectionType != Constants.ConnectionType.WIFI_CONN)
                {


                    showMessage(LOC_Localizations.getLabel("NetworkConnectionChanged"));
                }

            }
            // This runs on every path, including a caught failure, so the button is always enabled
            // again.
            loading.IsVisible = false;
            bottoneInvia.IsEnabled = !loading.IsVisible;


        }
    }
}
