/*
 * Shows live debug counters read from a connected device. A timer fires at once and then every 2
 * seconds; each tick reads a block of words through App.modbus and decodes eight 16-bit values
 * into bindable properties. An Interlocked flag allows one read at a time, and the read's finally
 * clears it. The timer stops when the link is gone, when a non-WiFi read fails, or when the user
 * goes back. The back command also closes the link if the machine was not a known one.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Zennelix.Models;
using System.Threading.Tasks;
using Zennelix;
using Zennelix.Views;
using Zennelix.BlackBoxPages;
using Plugin.FirebasePushNotification;
using System.Threading;

namespace Zennelix.ViewModels
{
    public class DebugBlackBoxViewModel : BBoxViewModel
    {
        bool knownMachine = false;

        /// <summary>
        /// Created in the constructor and disposed by stopTelemetry; after that no more ticks run.
        /// </summary>
        private Timer timer;
        /// <summary>
        /// Holds 0 when idle and 1 while a read runs; refreshTelemetria sets it through
        /// Interlocked.Exchange and refreshTel's finally resets it.
        /// </summary>
        private int refreshing;

        private short hitCounter;
        public short HitCounter
        {
            get { return hitCounter; }
            set
            {
                if (hitCounter != value)
                {
                    hitCounter = value;
                    OnPropertyChanged(nameof(HitCounter));
                }
            }
        }

        private short csqGsm;
        public short CsqGsm
        {
            get { return csqGsm; }
            set
            {
                if (csqGsm != value)
                {
                    csqGsm = value;
                    OnPropertyChanged(nameof(CsqGsm));
                }
            }
        }

        private short stateGsm;
        public short StateGsm
        {
            get { return stateGsm; }
            set
            {
                if (stateGsm != value)
                {
                    stateGsm = value;
                    OnPropertyChanged(nameof(StateGsm));
                }
            }
        }

        private short minPeriodic;
        public short MinPeriodic
        {
            get { return minPeriodic; }
            set
            {
                if (minPeriodic != value)
                {
                    minPeriodic = value;
                    OnPropertyChanged(nameof(MinPeriodic));
                }
            }
        }


        private short secPeriodic;
        public short SecPeriodic
        {
            get { return secPeriodic; }
            set
            {
                if (secPeriodic != value)
                {
                    secPeriodic = value;
                    OnPropertyChanged(nameof(SecPeriodic));
                }
            }
        }


        private short numPeriodic;
        public short NumPeriodic
        {
            get { return numPeriodic; }
            set
            {
                if (numPeriodic != value)
                {
                    numPeriodic = value;
                    OnPropertyChanged(nameof(NumPeriodic));
                }
            }
        }


        private short numBeacon;
        public short NumBeacon
        {
            get { return numBeacon; }
            set
            {
                if (numBeacon != value)
                {
                    numBeacon = value;
                    OnPropertyChanged(nameof(NumBeacon));
                }
            }
        }


        private short numCharge;
        public short NumCharge
        {
            get { return numCharge; }
            set
            {
                if (numCharge != value)
                {
                    numCharge = value;
                    OnPropertyChanged(nameof(NumCharge));
                }
            }
        }


        public DebugBlackBoxViewModel(int matricola, bool _knownMachine) : base(matricola, false)
        {
            knownMachine = _knownMachine;
            // A due time of 0 runs the first read at once; callbacks run on a thread pool thread,
            // not the main thread.
            timer = new Timer(refreshTelemetria, "Running", 0, 2000);
        }

        private void refreshTelemetria(Object state)
        {
            // A tick while the last refresh still runs is skipped, so refreshes don't overlap on the link.
            if (Interlocked.Exchange(ref refreshing, 1) == 0)
                refreshTel();
        }


        /// <summary>
        /// The timer callback does not await this; the flag is cleared only when the task
        /// completes, so ticks that arrive during a slow read are dropped.
        /// </summary>
        private async Task refreshTel()
        {
            try
            {
                Loading = true;
                int error = 0;
                byte[] res;
                try
                {
                    if (App.connectionType == Constants.ConnectionType.WIFI_CONN || App.BleConnected)
                    {
                        res = await App.modbus.sendCommandReadWord(BufferData.debug, 400, false, true);
                        Loading = false;

                        // The words arrive big-endian. On a little-endian host, Take(2k) and then
                        // Reverse put word k's bytes first and swapped. For bytes [a,b,c,d],
                        // Take(4).Reverse() gives [d,c,b,a], and ToInt16 at 0 reads (c<<8)|d, the
                        // second word.
                        if (BitConverter.IsLittleEndian)
                        {
                            HitCounter = BitConverter.ToInt16(res.Take(2).Reverse().ToArray(), 0);
                            CsqGsm = BitConverter.ToInt16(res.Take(4).Reverse().ToArray(), 0);
                            StateGsm = BitConverter.ToInt16(res.Take(6).Reverse().ToArray(), 0);
                            MinPeriodic = BitConverter.ToInt16(res.Take(8).Reverse().ToArray(), 0);
                            SecPeriodic = BitConverter.ToInt16(res.Take(10).Reverse().ToArray(), 0);
                            NumPeriodic = BitConverter.ToInt16(res.Take(12).Reverse().ToArray(), 0);
                            // NumCharge is word 7 and NumBeacon word 8, matching offsets 12 and 14
                            // in the other branch.
                            NumCharge = BitConverter.ToInt16(res.Take(14).Reverse().ToArray(), 0);
                            NumBeacon = BitConverter.ToInt16(res.Take(16).Reverse().ToArray(), 0);
                        }
                        else
                        {
                            // A big-endian host reads each word in place, at offsets 0, 2 and so
                            // on up to 14.
                            HitCounter = BitConverter.ToInt16(res, 0);
                            CsqGsm = BitConverter.ToInt16(res, 2);
                            StateGsm = BitConverter.ToInt16(res, 4);
                            MinPeriodic = BitConverter.ToInt16(res, 6);
                            SecPeriodic = BitConverter.ToInt16(res, 8);
                            NumPeriodic = BitConverter.ToInt16(res, 10);
                            NumCharge = BitConverter.ToInt16(res, 12);
                            NumBeacon = BitConverter.ToInt16(res, 14);
                        }
                    }
                    else
                    {
                        // The timer stops with the alert, shown on the main thread, so no new alert
                        // comes every 2 s.
                        stopTelemetry();
                        Device.BeginInvokeOnMainThread(async () => await Application.Current.MainPage.DisplayAlert(LOC_Localizations.getLabel("attenzioneString"), LOC_Localizations.getLabel("WifiConnectionNoMoreAvailable"), LOC_Localizations.getLabel("Ok")));
                    }
                }
                catch (Exception ex)
                {
                    // The exception itself is dropped; only the connection type decides what
                    // follows.
                    error = 1;
                }

                if (error == 1)
                {
                    // On WiFi a failed read is ignored and the next tick tries again; on any other
                    // connection the timer stops and the user is told the network changed.
                    if (App.connectionType != Constants.ConnectionType.WIFI_CONN)
                    {
                        stopTelemetry();
                        Device.BeginInvokeOnMainThread(async () => await Application.Current.MainPage.DisplayAlert(LOC_Localizations.getLabel("attenzioneString"), LOC_Localizations.getLabel("NetworkConnectionChanged"), LOC_Localizations.getLabel("Ok")));
                    }
                }
            }
            finally
            {
                Loading = false;
                // Cleared last, after Loading, so the next tick can start only once this read has
                // fully ended.
                refreshing = 0;
            }
        }

        private void stopTelemetry()
        {
            try
            {
                // Change(-1, -1) stops further ticks before Dispose. The empty catch covers a
                // second call, where Change on a disposed timer throws ObjectDisposedException.
                timer.Change(-1, -1);
                timer.Dispose();
            }
            catch { }
        }

        protected override void ExecuteBackCmd()
        {
            // Stopping first keeps a tick from reading over a link that is about to close.
            stopTelemetry();
            if(!knownMachine)
                App.modbus.disconnect();

            base.ExecuteBackCmd();
        }
    }
}
