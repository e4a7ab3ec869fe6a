/*
 * Holds the scanner's bindable state and the target maintenance view model. It is built with that
 * view model and writes the first scanned text into it.
 */
using System.Windows.Input;
using Xamarin.Forms;
using ZXing;

namespace Zennelix.ViewModels
{
    /// <summary>
    /// The camera scanner of ScanPage: the first code read becomes the intervention's serial
    /// number and the page closes.
    /// </summary>
    public class ScanViewModel : GenericViewModel
    {
        #region Variabili classe
        /// <summary>
        /// The form whose SerialNumber receives the scanned text.
        /// </summary>
        private MainteinanceViewModel mainteinanceVM;

        /// <summary>
        /// Both flags start true, so the camera reads codes as soon as the page opens.
        /// </summary>
        private bool isScanning = true;
        public bool IsScanning { get { return isScanning; } set { if (isScanning != value) { isScanning = value; OnPropertyChanged("IsScanning"); } } }

        private bool isAnalyzing = true;
        public bool IsAnalyzing { get { return isAnalyzing; } set { if (isAnalyzing != value) { isAnalyzing = value; OnPropertyChanged("IsAnalyzing"); } } }

        private bool torchOn;
        public bool TorchOn { get { return torchOn; } set { if (torchOn != value) { torchOn = value; OnPropertyChanged("TorchOn"); } } }

        /// <summary>
        /// Filled by the scanner view before ScanResultCommand runs.
        /// </summary>
        private Result result;
        public Result Result { get { return result; } set { if (result != value) { result = value; OnPropertyChanged("Result"); } } }

        /// <summary>
        /// Reads through to the form, so it shows the current serial.
        /// </summary>
        public string SerialNumber { get { return mainteinanceVM.SerialNumber; } }
        #endregion

        #region Costruttori
        public ScanViewModel(MainteinanceViewModel mVM)
        {
            mainteinanceVM = mVM;
            ScanResultCommand = new Command(() => ExecuteScanResultCmd());
            // Each run flips the torch; TorchOn notifies only on a real change.
            FlashCommand = new Command(() => TorchOn = !TorchOn);
        }
        #endregion

        #region ScanResultCommand
        public ICommand ScanResultCommand { get; protected set; }
        protected void ExecuteScanResultCmd()
        {
            // The scanner stops at the first code, which the scanner reports off the UI thread.
            IsAnalyzing = false;
            // Both flags are cleared before the update is queued, so no second code is handled.
            IsScanning = false;
            Device.BeginInvokeOnMainThread(() =>
            {
                // Writing on the main thread updates the form's bound SerialNumber. The scanner
                // page is then popped.
                mainteinanceVM.SerialNumber = Result.Text;
                ExecuteBackCmd();
            });
        }
        #endregion

        public ICommand FlashCommand { get; protected set; }
    }
}
