/*
 * One display entry on a telemetry page, either a numeric reading with its unit or an on/off lamp;
 * both constructors fill the same fields and set showValue and showSemaphore to select which of
 * the two the view shows.
 */
using Zennelix.Models;
using Xamarin.Forms;

namespace Zennelix.ViewModels {
    public class TelemetriaGenericViewModel : GenericViewModel {
        public Color Color { get; set; }
        /// <summary>
        /// Localized label; the black-box merge finds the entry to update by this text.
        /// </summary>
        public string parameter { get; set; }
        private string image;
        private string val;
        public bool showValue { get; set; }
        public bool showSemaphore { get; set; }
        public string Image {
            get { return image; }
            set
            {
                if (image != value)
                {
                    image = value;
                    OnPropertyChanged("Image");
                }
            }
        }

        public string Value {
            get { return val; }
            set
            {
                if(val != value)
                {
                    val = value;
                    OnPropertyChanged("Value");
                }
            }
        }

        public TelemetriaGenericViewModel(System.Collections.Generic.IDictionary<string, bool> telemetria, Color color, string key)
        {
            Color = color;
            parameter = LOC_Localizations.getLabel(key);
            // The key must be in the dictionary or the indexer throws; true picks the green image
            // and false the red.
            Image = telemetria[key] ? "greenLight.png" : "redLight.png";
            Value = telemetria[key].ToString();
            showValue = false;
            showSemaphore = true;
        }

        public TelemetriaGenericViewModel(telemetriaModelLancette telemetria, Color color)
        {
            Color = color;
            parameter = LOC_Localizations.getLabel(telemetria.parametroTelemetria);
            // e.g. 30 with unit "V" gives "30 V"; a null unit leaves only a trailing space.
            Value = telemetria.valore.ToString() + " " + telemetria.uom;
            showValue = true;
            showSemaphore = false;
        }
    }
}
