/*
 * Polls one machine over the app's modbus link and shows each decoded frame in a two-page
 * carousel. The constructor finds the machine, its model and board, loads the board's decoding
 * rows and starts refreshTel on a background task. That loop reads one frame per pass and posts it
 * to updateUITel on the main thread. updateUITel turns the rows into values for the first page and
 * fixed register bytes into lamp states for the second, merging them into the existing cells.
 * Start and stop messages, logout and the back button cancel or restart the loop through the
 * shared cancellation source, and the read timeout widens after failed reads and narrows after
 * decoded frames.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Threading.Tasks;
using Zennelix.BlackBoxPages;
using Zennelix.Models;
using Zennelix.Views.BlackBoxPages;
using Zennelix.Views.BravaTecPages;

using Xamarin.Forms;

using System.Collections.ObjectModel;
using Xamarin.Forms.Xaml;

namespace Zennelix.ViewModels
{
    public class TelemetriaBlackBoxViewModel: TelemetriaPageGenericViewModel
    {
        /// <summary>
        /// Backing counts for reads attempted and reads that returned no frame; the loop only ever
        /// adds one to them.
        /// </summary>
        protected int errori;
        protected int letture;
        public int Errori
        {
            get
            {
                return errori;
            }
            set
            {
                if (errori != value)
                {
                    errori = value;
                    OnPropertyChanged("Errori");
                }
            }
        }
        public int Letture
        {
            get
            {
                return letture;
            }
            set
            {
                if (letture != value)
                {
                    letture = value;
                    OnPropertyChanged("Letture");
                }
            }
        }
        /// <summary>
        /// Decoding rows for the board, ordered by TLD_Position; each gives a read mode, a byte
        /// offset, an optional multiplier, a key and a unit, and yields one entry on the data page.
        /// </summary>
        public List<TLD_TelemetriaData> listTelData = new List<TLD_TelemetriaData>();
        /// <summary>
        /// Flag rows for the board, passed with the register bytes to build the lamp page.
        /// </summary>
        public List<TLF_TelemetriaFlag> listTelFlag = new List<TLF_TelemetriaFlag>();

        private Task tel;
        private Task uiTask;

        /// <summary>
        /// Step and floor for the adaptive read timeout: each failed read adds this amount while
        /// the timeout is under 1200, and each decoded frame removes it down to this value, e.g.
        /// 400, 800, 1200 after two failures and back to 400 after two frames.
        /// </summary>
        private const int timeoutMin = 400;
        private int timeout = timeoutMin;
        private object thisLock = new object();
        /// <summary>
        /// Shared by the loop and the start and stop handlers; cancelling it ends the running loop
        /// at its next check.
        /// </summary>
        System.Threading.CancellationTokenSource cts = new System.Threading.CancellationTokenSource();

        public TelemetriaBlackBoxViewModel(int BBoxMatricola, bool isLite)
        {
            // The subscriptions come before the lookups, so start, stop and logout messages are
            // handled even if setup fails below.
            MessagingCenter.Subscribe<TelemetriaBlackBox>(this, "StopTelemetry", (sender) =>
            {
                stopTelemetry();
            });
            MessagingCenter.Subscribe<TelemetriaBlackBox>(this, "StartTelemetry", (sender) =>
            {
                startTelemetry();
            });
            MessagingCenter.Subscribe<LogoutCommandViewModel>(this, "Logout", (sender) =>
            {
                stopTelemetry();
            });
            try
            {
                // Matches on the MS serial number passed in; with no match an alert is shown
                // instead of starting telemetry.
                MCC_RGL_Machines machinePlus = DataFile.Instance.machinesLists.Where(x => { return (x.MCC_Numero_Serie_MS == BBoxMatricola); }).FirstOrDefault();

                if (machinePlus != null)
                {
                    SerialNumber = machinePlus.NumeroSerieAlias;
                    numeroSerieMS = machinePlus.MCC_Numero_Serie_MS.ToString();

                    // A missing model throws on Model below and lands in the catch before any
                    // polling starts.
                    MDL_Modelli model = DataFile.Instance.modelliBase64Lists.Where(x => x.MDL_Id == machinePlus.MCC_MDL_Id_Macchina).FirstOrDefault();

                    Model = model.Alias;
                    //carico le board dal device memory
                    MCB_MacroModelBoard mcb = null;
                    // Board choice: with no board on the machine, the first board of the model's
                    // macro model; otherwise the one matching both board and macro model; if
                    // neither exists, the first board in the table regardless of model.
                    if (machinePlus.MCC_MCB_Board == null)
                    {
                        mcb = App.database.Table<MCB_MacroModelBoard>().Where(x => x.MCB_MCM_Id == model.MDL_MCM_Id).FirstOrDefault();
                    }
                    else mcb = App.database.Table<MCB_MacroModelBoard>().Where(x => x.MCB_Board == machinePlus.MCC_MCB_Board && x.MCB_MCM_Id == model.MDL_MCM_Id).FirstOrDefault();

                    if (mcb == null)
                    {
                        mcb = App.database.Table<MCB_MacroModelBoard>().FirstOrDefault();
                    }

                    // These two queries fix what the loop decodes; an empty board table leaves mcb
                    // null, which throws here into the catch.
                    listTelFlag = App.database.Table<TLF_TelemetriaFlag>().Where(x => x.TLF_Tfc_Id == mcb.MCB_TFC_Id).OrderBy(x=>x.TLF_Tfc_Id).ToList();
                    listTelData = App.database.Table<TLD_TelemetriaData>().Where(x => x.TLD_TLC_Id == mcb.MCB_TLC_Id).OrderBy(x=>x.TLD_Position).ToList();

                    // The loop starts before the connection check below; while neither Wi-Fi nor
                    // BLE is connected, it alerts and stops itself instead of reading.
                    tel = Task.Factory.StartNew(() => refreshTel(cts.Token), cts.Token);
                    if (!App.BleConnected)
                    {
                        App.modbus.forceDisconnection();
                        App.modbus.checkConnection(false);
                    }

                    // Two placeholder cells make Count 2, so the first frame merges into these
                    // cells rather than adding new ones.
                    MyCarousel = new ObservableCollection<CustomCellTelemetry>
                    {
                        new CustomCellTelemetry("Loading.."),
                        new CustomCellTelemetry("Loading..")
                    };
                }
                else
                {
                    // The alert is shown on the main thread and not waited for, so the constructor
                    // returns at once.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await App.Current.MainPage.DisplayAlert($"{LOC_Localizations.getLabel("attenzioneString")}", $"{LOC_Localizations.getLabel("NoDataAvailable")}", $"{LOC_Localizations.getLabel("OK")}");
                    });
                }
            }
            catch (Exception ex)
            {
                // Any failure in the lookups ends here with its message kept in errMsg; if it
                // happens before the task launch, nothing is polled.
                errMsg = ex.Message;
            }
        }

        private void stopTelemetry()
        {
            try
            {
                // Only signals the token; the loop notices it at its next while check, so a read
                // already in progress still finishes.
                cts.Cancel();
            }
            catch { }
        }

        private void startTelemetry()
        {
            try
            {
                // A cancelled source cannot be reset, so a fresh one is made; an uncancelled one
                // is reused as is.
                if (cts.IsCancellationRequested)
                    cts = new System.Threading.CancellationTokenSource();
                tel = Task.Factory.StartNew(() => refreshTel(cts.Token), cts.Token);
            }
            catch { }
        }
        //bottone indietro
        protected override void ExecuteBackCmd()
        {
            MessagingCenter.Send<object>(this, "StartTimerSIM");
            stopTelemetry();
            base.ExecuteBackCmd();
        }

        private void updateUITel(byte[] telemetria, System.Threading.CancellationToken ct)
        {
            // A null frame changes nothing, not Date and not the timeout.
            if (telemetria != null) {
                Date = DateTime.Now;
                List<telemetriaModelLancette> listaTelemetria = new List<telemetriaModelLancette>();
                // One value per decoding row, in TLD_Position order; a row with any other read
                // mode yields 0.
                foreach (TLD_TelemetriaData telData in listTelData)
                {
                    int processedVal = 0;
                    switch (telData.TLD_Read_Mode)
                    {
                        // "W" reads a two-byte big-endian word at the offset and keeps its
                        // absolute value, e.g. bytes 0x01 0x2C give 300, and 0xFF 0x38 give -200,
                        // then 200.
                        case "W":
                            if (BitConverter.IsLittleEndian)
                            {
                                // Taking the first offset+2 bytes and reversing them puts byte
                                // offset+1 at index 0 and byte offset at index 1, so the
                                // little-endian read gives the same big-endian value as the branch
                                // below.
                                processedVal = BitConverter.ToInt16(telemetria.Take(telData.TLD_Byte_To_Read.Value + 2).Reverse().ToArray(), 0);
                            }
                            else
                            {
                                processedVal = BitConverter.ToInt16(telemetria, telData.TLD_Byte_To_Read.Value);
                            }
                            processedVal = Math.Abs(processedVal);
                            break;
                        case "L":
                        case "H":
                            // "L" and "H" read one byte as signed: 0x80..0xFF become -128..-1.
                            processedVal = (sbyte)telemetria[telData.TLD_Byte_To_Read.Value];
                            break;
                    }
                    double processedValM = processedVal;
                    // e.g. 300 with a multiplier of 2 becomes 600; without a multiplier the raw
                    // value is kept.
                    if (telData.TLD_Field_Multiplier.HasValue)
                    {
                        processedValM = processedVal * telData.TLD_Field_Multiplier.Value;
                    }
                    listaTelemetria.Add(new telemetriaModelLancette(telData.TLD_App_Key, processedValM, telData.TLD_Unit_Of_Measure));
                }
                // Lamp registers come from fixed offsets rather than from the rows, so the frame
                // needs at least 32 bytes; a shorter one throws here, outside the try below.
                byte regLamp1 = telemetria[19];
                byte regLamp2 = telemetria[21];
                byte regLamp3 = telemetria[23];
                byte statoUscRele = telemetria[25];
                byte IN1 = telemetria[29];
                byte INS = telemetria[31];
                byte uARM = telemetria[30];
                // This order, with uARM from offset 30 placed after INS from offset 31, is the
                // order getListTelemetriaModel receives.
                byte[] registri = new byte[] { regLamp1, regLamp2, regLamp3, statoUscRele, IN1, INS, uARM };
                try
                {
                    ObservableCollection<TelemetriaGenericViewModel> infoList = new ObservableCollection<TelemetriaGenericViewModel>();
                    foreach (telemetriaModelLancette telVal in listaTelemetria)
                    {
                        TelemetriaGenericViewModel telemetriaValue = new TelemetriaGenericViewModel(telVal, ColorTesto);
                        infoList.Add(telemetriaValue);
                    }
                    CustomCellTelemetry cellList = new CustomCellTelemetry("dati", $"{LOC_Localizations.getLabel("NoDataAvailable")}", infoList);
                    // Entries are matched by their localized parameter name: a match gets the new
                    // Value text in place, so bound rows update without being rebuilt, and an
                    // unmatched name is appended; with duplicate names only the first existing
                    // entry is updated.
                    if (MyCarousel.Count < 1) { MyCarousel.Add(cellList); }
                    else
                    {
                        foreach (var val in cellList.Valori)
                        {
                            bool trovato = false;
                            foreach (var val2 in MyCarousel[0].Valori)
                            {
                                if (val.parameter == val2.parameter)
                                {
                                    trovato = true;
                                    val2.Value = val.Value;
                                    break;
                                }
                            }
                            if (!trovato)
                            {
                                MyCarousel[0].Valori.Add(val);
                            }
                        }
                    }
                    try
                    {
                        // Lamp states come from the flag rows and the seven register bytes; a
                        // failure here leaves the lamp page as it was, while the data page has
                        // already been updated.
                        IDictionary<string, bool> lampList = telemetriaJsonTransfer.getListTelemetriaModel(this.listTelFlag, registri);

                        ObservableCollection<TelemetriaGenericViewModel> infoList2 = new ObservableCollection<TelemetriaGenericViewModel>();
                        foreach (string telVal in lampList.Keys)
                        {
                            TelemetriaGenericViewModel lampSem = new TelemetriaGenericViewModel(lampList, ColorTesto, telVal);
                            infoList2.Add(lampSem);
                        }
                        cellList = new CustomCellTelemetry("semafori", $"{LOC_Localizations.getLabel("NoDataAvailable")}", infoList2);
                        if (MyCarousel.Count < 2) { MyCarousel.Add(cellList); }
                        else
                        {
                            foreach (var val in cellList.Valori)
                            {
                                bool trovato = false;
                                foreach (var val2 in MyCarousel[1].Valori)
                                {
                                    if (val.parameter == val2.parameter)
                                    {
                                        trovato = true;
                                        // For lamps only the image is copied across; the Value
                                        // text of an existing entry is left as it was first set.
                                        val2.Image = val.Image;
                                        break;
                                    }
                                }
                                if (!trovato)
                                {
                                    MyCarousel[1].Valori.Add(val);
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                catch (Exception) { }
                // Narrows the timeout by one step, e.g. 1200 to 800, never below 400; it runs even
                // when building the pages failed, since those errors are swallowed above.
                if (timeout > timeoutMin)
                    timeout -= timeoutMin;
            }
        }

        /// <summary>
        /// Runs until cancelled; each pass reads one frame and hands decoding to the main thread,
        /// which owns the bound collections, without waiting, so reads are not held up by the UI
        /// update.
        /// </summary>
        private async Task refreshTel(System.Threading.CancellationToken ct)
        {
            // Cancellation is checked only here, once per pass.
            while (!ct.IsCancellationRequested)
            {
                Loading = true;
                try
                {
                    if (App.connectionType == Constants.ConnectionType.WIFI_CONN || App.BleConnected)
                    {
                        // Counted before the read, so Letture includes the failed reads.
                        Letture += 1;
                        var telemetria = await App.modbus.sendCommandReadWord(BufferData.telemetria, timeout, false, true);
                        
                        Loading = false;
                        // With no frame the link is cleaned, the timeout widens by one step while
                        // under 1200, an error is counted, and the next read starts at once.
                        if (telemetria == null) { await App.modbus.clean(); if (timeout < 1200) timeout += timeoutMin; Errori += 1; continue; }
                        // Not awaited, so the next read begins while this frame is still being
                        // shown; uiTask holds only the latest update.
                        uiTask = Device.InvokeOnMainThreadAsync(() => updateUITel(telemetria, ct));
                    }
                    else
                    {
                        // The loop waits here for the user to close the alert; the cancel that
                        // follows ends it at the next check.
                        await App.Current.MainPage.DisplayAlert($"{LOC_Localizations.getLabel("attenzioneString")}", $"{LOC_Localizations.getLabel("WifiConnectionNoMoreAvailable")}", $"{LOC_Localizations.getLabel("Ok")}");
                        stopTelemetry();
                    }
                }
                catch (Exception)
                {
                    // An exception while on Wi-Fi keeps the loop running; on any other connection
                    // type it alerts and stops.
                    if (App.connectionType != Constants.ConnectionType.WIFI_CONN)
                    {
                        await App.Current.MainPage.DisplayAlert($"{LOC_Localizations.getLabel("attenzioneString")}", $"{LOC_Localizations.getLabel("NetworkConnectionChanged")}", $"{LOC_Localizations.getLabel("Ok")}");
                        stopTelemetry();
                    }
                    // Both slots get the same empty cell object, so Count stays 2 and later frames
                    // merge into that one cell's list for both pages.
                    ObservableCollection<CustomCellTelemetry> carousel = new ObservableCollection<CustomCellTelemetry>();
                    CustomCellTelemetry emptyCell = new CustomCellTelemetry("dati", $"{LOC_Localizations.getLabel("NoDataAvailable")}", new ObservableCollection<TelemetriaGenericViewModel>());
                    carousel.Add(emptyCell); carousel.Add(emptyCell);
                    MyCarousel = carousel;
                }
                finally
                {
                    Loading = false;
                }
            }
        }
    }
}
