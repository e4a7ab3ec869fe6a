/*
 * Base for both telemetry page view models: bindable header fields, a loading flag, an error text
 * and the carousel of cells. Each setter raises its change event only when the value differs, and
 * the carousel and error setters also announce the derived MyCarouselVisible and ShowErrMsg.
 * CustomCellTelemetry is one carousel page holding a title, a no-data message and its list of
 * entries.
 */
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Zennelix.ViewModels {
    public class TelemetriaPageGenericViewModel : GenericViewModel {
        /// <summary>
        /// Created and driven by subclasses that poll on a timer; nothing here uses it.
        /// </summary>
        protected System.Threading.Timer timer;
        protected DateTime date;
        protected string errMsg;
        protected int positionCar;
        protected string model;
        protected string serialNumber;
        protected string numeroSerieMS { get; set; }
        protected bool loading;

        public DateTime Date
        {
            get { return date; }
            set
            {
                if (date != value)
                {
                    date = value;
                    OnPropertyChanged("Date");
                }
            }
        }
        public string ErrMsg
        {
            get { return errMsg; }
            set
            {
                if (errMsg != value)
                {
                    errMsg = value;
                    OnPropertyChanged("ErrMsg");
                    OnPropertyChanged("ShowErrMsg");
                }
            }
        }
        /// <summary>
        /// Derived from the field and announced only through the ErrMsg setter, so writing errMsg
        /// directly does not refresh it.
        /// </summary>
        public bool ShowErrMsg { get { return !String.IsNullOrEmpty(errMsg); } }

        protected ObservableCollection<CustomCellTelemetry> myCarousel = new ObservableCollection<CustomCellTelemetry>();

        public ObservableCollection<CustomCellTelemetry> MyCarousel
        {
            get { return myCarousel; }
            set
            {
                if (myCarousel != value)
                {
                    myCarousel = value;
                    // Only replacing the whole collection announces MyCarouselVisible; adding or
                    // removing cells in the current collection does not.
                    OnPropertyChanged("MyCarousel");
                    OnPropertyChanged("MyCarouselVisible");
                }
            }
        }
        public bool MyCarouselVisible { get { return MyCarousel.Count > 0; } }
        public int PositionCar
        {
            get { return positionCar; }
            set
            {
                if (positionCar != value)
                {
                    positionCar = value;
                    OnPropertyChanged("PositionCar");
                }
            }
        }
        public string Model
        {
            get { return model; }
            set
            {
                if (model != value)
                {
                    model = value;
                    OnPropertyChanged("Model");
                }
            }
        }

        public string SerialNumber
        {
            get { return serialNumber; }
            set
            {
                if (serialNumber != value)
                {
                    serialNumber = value;
                    OnPropertyChanged("SerialNumber");
                }
            }
        }

        public bool Loading
        {
            get
            {
                return loading;
            }
            set
            {
                if (loading != value)
                {
                    loading = value;
                    OnPropertyChanged("Loading");
                }
            }
        }

        public class CustomCellTelemetry : GenericViewModel {
            public string noValueMsg { get; set; }
            public string title { get; set; }
            /// <summary>
            /// True while the cell has no entries; it is computed on each read and raises no change
            /// event when Valori grows.
            /// </summary>
            public bool noValueVis { get { return this.Valori.Count == 0; } }
            public ObservableCollection<TelemetriaGenericViewModel> Valori { get; set; } = new ObservableCollection<TelemetriaGenericViewModel>();
            /// <summary>
            /// Title-only cell with an empty entry list, used as a placeholder until data arrives.
            /// </summary>
            public CustomCellTelemetry(string titolo) {
                title = titolo;
            }

            /// <summary>
            /// The given collection itself becomes Valori, so later changes to it show in the cell.
            /// </summary>
            public CustomCellTelemetry(string titolo, string noValueMess, ObservableCollection<TelemetriaGenericViewModel> valori) {
                title = titolo;
                noValueMsg = noValueMess;
                Valori = valori;
            }
        }
    }
}
