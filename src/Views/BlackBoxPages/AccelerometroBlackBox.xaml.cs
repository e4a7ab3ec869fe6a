/*
 * Reads four accelerometer sensitivity values (general, then X, Y and Z) from the device over
 * Modbus when the page opens and shows them in four labels. It also writes them back as one frame
 * when the send button is pressed. The user can change any value by tapping its row and picking a
 * number from 1 to 10 in a list that is hidden until then. The tap handlers and
 * ListView_ItemSelected share the four flag fields: a tap sets a flag, and the next pick fills
 * every flagged row and then clears all four flags. The send button stays disabled while a read is
 * running and after a failed read, until getAsyncBlackBox or Button_Clicked turns it back on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Zennelix.BlackBoxPages;
using Zennelix.Models;
using Zennelix.ViewModels;
using Zennelix.XamarinModBus;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;



namespace Zennelix.Views.BlackBoxPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccelerometroBlackBox : GenericPage
    {
        /// <summary>
        /// Each flag marks a row that waits for the next pick from the list. A tap sets its own
        /// flag and leaves the others as they are, so tapping general and then Z before picking 7
        /// puts 7 in both rows.
        /// </summary>
        public bool generaleBool = false, xBool = false, yBool = false, zBool = false;
        public Picker pickerSet;
        public AccelerometroBlackBox(int BBoxMatricola, bool isLite = false)
        {
            InitializeComponent();
            // Sending is blocked until getAsyncBlackBox has filled the labels; it turns the button
            // back on after a successful read or when there is no connection.
            bottoneInvia.IsEnabled = false;
            listView.ItemSelected += ListView_ItemSelected;
            accelerometroAsseXTraduzione.Text = LOC_Localizations.getLabel("asse") + " X";
            accelerometroAsseYTraduzione.Text = LOC_Localizations.getLabel("asse") + " Y";
            accelerometroAsseZTraduzione.Text = LOC_Localizations.getLabel("asse") + " Z";

            BindingContext = new BBoxViewModel(BBoxMatricola, isLite);
            List<CustomCell> myList = new List<CustomCell>();
            // The loop runs for i from 1 to 10, so the list offers the ten choices "1" through
            // "10" as text.
            for (int i = 1; i < 11; i++)
            {
                CustomCell myCell = new CustomCell();
                myCell.Numero = i.ToString();
                myList.Add(myCell);
            }
            listView.ItemsSource = myList;
            listView.IsPullToRefreshEnabled = false;
            listView.SeparatorVisibility = SeparatorVisibility.None;
            listView.IsVisible = false;
            // The call is not awaited, so the constructor returns while the read is still running
            // and the labels keep their XAML text until it ends.
            getAsyncBlackBox();

            // rendi le grid con l'asse sensibili al click per inserimento valori manuale da lista
            generaleGrid.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    listView.IsVisible = true;
                    generaleBool = true;
                }),
     
                NumberOfTapsRequired = 1
            });

            // The X, Y and Z rows repeat the general row's handler, each setting only its own
            // flag.
            xGrid.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    listView.IsVisible = true;
                    xBool = true;
                }),

                NumberOfTapsRequired = 1
            });

            yGrid.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    listView.IsVisible = true;
                    yBool = true;
                }),

                NumberOfTapsRequired = 1
            });

            zGrid.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
            {
                    listView.IsVisible = true;
                    zBool = true;
                }),

                NumberOfTapsRequired = 1
            });
        }

        private void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // This handler also runs when the selection changes for other reasons. The selection
            // is cleared below, so the same number can be picked again for another row; the event
            // that clearing raises changes nothing.
            if (listView.SelectedItem == null) return;
            // Numero always holds one of the texts "1" to "10" from the constructor, so this
            // conversion does not throw.
            int val = Convert.ToInt32(((CustomCell)listView.SelectedItem).Numero);

            // Each row takes the picked value only if its flag is set; any other row keeps its
            // current text.
            accelerometroGenerale.Text = generaleBool == true ? val.ToString() : accelerometroGenerale.Text;
            accelerometroAsseX.Text = xBool == true ? val.ToString() : accelerometroAsseX.Text;
            accelerometroAsseY.Text = yBool == true ? val.ToString() : accelerometroAsseY.Text;
            accelerometroAsseZ.Text = zBool == true ? val.ToString() : accelerometroAsseZ.Text;

            // The flags are cleared so that the next pick goes only to rows tapped after this one.
            generaleBool = false;
            xBool = false;
            yBool = false;
            zBool = false;

            listView.IsVisible = false;
            listView.SelectedItem = null;
                }

        /// <summary>
        /// One list entry; Numero is the text shown for it and is parsed back to a number when the
        /// entry is picked.
        /// </summary>
        public class CustomCell
        {
            public string Numero { get; set; }

            public CustomCell() { }

        }

        /// <summary>
        /// The retry argument lets a failed Wi-Fi read call this method once more with false, which
        /// caps the attempts at two.
        /// </summary>
        private async void getAsyncBlackBox(bool retry = true)
        {
            loading.IsVisible = true;
            bottoneInvia.IsEnabled = false;

            // This waits 500 ms before the first read and before the retry.
            await Task.Delay(500);

            // A read is tried only on Wi-Fi or with a Bluetooth LE link; with neither, the else
            // branch runs.
            if (App.connectionType == Constants.ConnectionType.WIFI_CONN || App.BleConnected)
            {

             
                try
                {
     
                    // The read uses the block named
                    // BufferData.SensibilitaGeneraleAccelerometroTuttiEQuattro, with 450 and true
                    // passed on as given.
                    byte[] response = await App.modbus.sendCommandReadWord(BufferData.SensibilitaGeneraleAccelerometroTuttiEQuattro, 450, true);

                    // Each value is the sum of two response bytes, not a 16-bit big- or
                    // little-endian combine, so for bytes 0x01,0x02 generale is 3. Reading the four
                    // values assumes the response has at least eight bytes.
                    int generale = response[0] + response[1];
                    int x = response[2] + response[3];
                    int y = response[4] + response[5];
                    int z = response[6] + response[7];

                    // These are the same labels that list picks overwrite and that Button_Clicked
                    // parses for sending.
                    accelerometroGenerale.Text = generale.ToString();
                    accelerometroAsseX.Text = x.ToString();
                    accelerometroAsseY.Text = y.ToString();
                    accelerometroAsseZ.Text = z.ToString();

                    loading.IsVisible = false;
                    bottoneInvia.IsEnabled = true;

                }
                catch
                {
                    // Any connection other than Wi-Fi gets no retry.
                    if (App.connectionType != Constants.ConnectionType.WIFI_CONN)
                    {
                        showMessage(LOC_Localizations.getLabel("NetworkConnectionChanged"));
                    }
                    else if (retry)
                    {
                        // On Wi-Fi a failed read is tried once more, 500 ms later. Off Wi-Fi it
                        // shows a message and leaves the spinner visible and the button disabled.
                        getAsyncBlackBox(false);
                    }
                    else
                    {
                        // A second failure on Wi-Fi clears the spinner and shows the failure; the
                        // button stays disabled, as no values were read.
                        loading.IsVisible = false;
                        showMessage(LOC_Localizations.getLabel("WifiConnectionNoMoreAvailable"));
                    }
                   
                }

            }
            else
            {
                // Without a connection the spinner is hidden and the button enabled anyway;
                // pressing it then shows the ConnectionNoMoreAvailable message, because
                // Button_Clicked checks the connection again.
                loading.IsVisible = false;
                bottoneInvia.IsEnabled = true;
                showMessage(LOC_Localizations.getLabel("NetworkConnectionChanged"));

            }


        }
        /// <summary>
        /// Turns the four label texts into an eight-byte payload, puts the write command prefix in
        /// front of it and sends it, with the spinner shown during the write.
        /// </summary>
        private async void Button_Clicked(object sender, EventArgs e)
        {

            List<byte> dataToWritList = new List<byte>();

            try
            {
                // Convert.ToInt32 throws on text that is not a number, so a row still showing "-"
                // ends in the catch below and nothing is written.
                int generale = Convert.ToInt32(accelerometroGenerale.Text);
                int x = Convert.ToInt32(accelerometroAsseX.Text);
                int y = Convert.ToInt32(accelerometroAsseY.Text);
                int z = Convert.ToInt32(accelerometroAsseZ.Text);

                // The cast keeps only the low 16 bits, so for example 70000 would become 4464.
                // Numbers picked from the list (1 to 10) and sums read from the device (at most
                // 510) fit without change.
                byte[] generaleVal = ModBusUtility.GetBytesFromInt((short)generale);
                byte[] xVal = ModBusUtility.GetBytesFromInt((short)x);
                byte[] yVal = ModBusUtility.GetBytesFromInt((short)y);
                byte[] zVal = ModBusUtility.GetBytesFromInt((short)z);


                // The first two bytes from the helper for each value are added in the order
                // general, X, Y, Z, the same order in which getAsyncBlackBox reads them.
                dataToWritList.Add(generaleVal[0]);
                dataToWritList.Add(generaleVal[1]);
                dataToWritList.Add(xVal[0]);
                dataToWritList.Add(xVal[1]);
                dataToWritList.Add(yVal[0]);
                dataToWritList.Add(yVal[1]);
                dataToWritList.Add(zVal[0]);
                dataToWritList.Add(zVal[1]);

                byte[] dataToWriting = dataToWritList.ToArray();


                loading.IsVisible = true;
                bottoneInvia.IsEnabled = false;

                if (App.connectionType == Constants.ConnectionType.WIFI_CONN || App.BleConnected)
                {
                    await Task.Delay(50);

                    List<byte> frame = new List<byte>();
                    // The frame is the bytes of BufferData.SetSensibilitaAccelerometro followed by
                    // the eight payload bytes.
                    frame.AddRange(BufferData.SetSensibilitaAccelerometro);
                    frame.AddRange(dataToWriting);

                    // No message is shown after a write that completes.
                    await App.modbus.sendCommandWriteInt16(frame.ToArray());


                }
                else
                {
                    showMessage(LOC_Localizations.getLabel("ConnectionNoMoreAvailable"));
                }
            }
            catch (Exception)
            {
                // Only a non-Wi-Fi connection gets a message here; on Wi-Fi a parse or write
                // exception ends with no message.
                if (App.connectionType != Constants.ConnectionType.WIFI_CONN)
                {
                    showMessage(LOC_Localizations.getLabel("NetworkConnectionChanged"));
                }
            }

            // This runs after both the try and the catch, so the spinner is hidden and the button
            // enabled again even when parsing or writing failed.
            loading.IsVisible = false;
            bottoneInvia.IsEnabled = true;
        }
    }
}
