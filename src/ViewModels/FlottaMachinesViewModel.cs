/*
 * Prepares one fleet machine for display in a Xamarin.Forms list, and picks the cell template for
 * a technician fleet list. The constructor copies serial numbers, alias, state, site and client
 * into bindable properties from the machine record and the local database. The list then awaits
 * caricaDati to load the model picture, the surface and the battery health, clearing one loading
 * flag after each step. The machine and model passed in are kept and handed on when the commands
 * open the map page or the settings menu, each also sending "StopTimer" through MessagingCenter.
 */
using System;
using Zennelix.ViewModels;
using Zennelix.Models;
using Xamarin.Forms;
using System.Windows.Input;
using System.Linq;
using Xamarin.Forms.Internals;
using Zennelix.Views;
using Zennelix.Calc;
using Zennelix.Views.BravaTecPages;

namespace Zennelix.ViewModels
{
    public class FlottaMachinesViewModel : GenericViewModel
    {
        #region fields
        /// <summary>
        /// These public fields back the properties below; writing a field directly changes the
        /// value without raising PropertyChanged, so bound views don't refresh.
        /// </summary>
        public string cliente = string.Empty;
        public string numeroSerieAlias = string.Empty;

        Models.MDL_Modelli model;
        MCC_RGL_Machines machine;

        /// <summary>
        /// Read by Modello, ModelloAlias and the settings command to find the model in DataFile's
        /// model list; the constructor replaces the initial 0 with the machine's model id.
        /// </summary>
        int? mdl_id = 0;

        /// <summary>
        /// "-" is shown until the constructor copies real values; Immagine and Metriquadri are
        /// reset there to empty strings instead.
        /// </summary>
        public string numeroDiSerie = "-";
        public string numeroSerieMS = "-";
        public string immagine = "-";
        public string metriQuadri = "-";
        public string kiloGrammi = "-";

        /// <summary>
        /// Stays null when no battery status can be computed, which makes ImagineBattery return an
        /// empty string.
        /// </summary>
        public double? percBattery = null;

        public string cantiere = "-";

        public bool isMQLabelIsVisible = false;

        /// <summary>
        /// All four flags start true and caricaDati sets each to false after its step, whether that
        /// step succeeded or failed.
        /// </summary>
        public bool isLoadingVisible = true;
        public bool isLoadingImageVisible = true;
        public bool isLoadingCO2Visible = true;
        public bool isLoadingBatteryStatusVisible = true;

        /// <summary>
        /// Written only by setCo2Equivalente and read by setKg.
        /// </summary>
        double Co2Equivalente = 0;

        /// <summary>
        /// Holds -1 until the constructor copies machine.Stato through the Stato setter.
        /// </summary>
        public int stato = -1;
        #endregion

        #region properties

        /// <summary>
        /// Raises no change notification; it is set once in the constructor.
        /// </summary>
        public Color ColorLoader { get; set; }


        /// <summary>
        /// Read straight from the stored machine without notification; caricaDati uses it with
        /// MCC_Battery_Capacity_C5 to decide whether a battery status can be computed.
        /// </summary>
        public int? MCC_Cicli_Stimati_Batteria
        {
            get => machine.MCC_Cicli_Stimati_Batteria;
        }

        public double? MCC_Battery_Capacity_C5
        {
            get => machine.MCC_Battery_Capacity_C5;
        }

        public string Cliente
        {
            get => cliente;
            set
            {
                if (cliente != value)
                {
                    cliente = value;
                    OnPropertyChanged(nameof(this.Cliente));
                }
            }
        }


        public string NumeroSerieAlias
        {
            get => numeroSerieAlias;
            set
            {
                if (numeroSerieAlias != value)
                {
                    numeroSerieAlias = value;
                    OnPropertyChanged(nameof(this.NumeroSerieAlias));
                }
            }
        }

        public string ModelloAlias
        {
            get
            {
                try
                {
                    if (mdl_id != null)
                    {
                        // A missing model leaves FirstOrDefault returning null, and the
                        // NullReferenceException on .Alias is caught below, giving "-".
                        return DataFile.Instance.modelliBase64Lists.Where(x => x.MDL_Id == mdl_id).FirstOrDefault().Alias;
                    }
                    else
                        return "-";
                }
                catch
                {
                    return "-";
                }
            }
        }

        public int? Mdl_Id
        {
            get => mdl_id;
            set
            {
                // Modello and ModelloAlias both read mdl_id, so their bindings are refreshed
                // together with Mdl_Id.
                OnPropertyChanged(nameof(this.Mdl_Id));
                OnPropertyChanged(nameof(this.Modello));
                OnPropertyChanged(nameof(this.ModelloAlias));
            }
        }

        public string Modello
        {
            get
            {
                try
                {
                    if (mdl_id != null)
                    {
                        // Also falls to "-" when the model has no MCM_MacroModelli, since reading
                        // MCM_Name then throws.
                        return DataFile.Instance.modelliBase64Lists.Where(x => x.MDL_Id == mdl_id).FirstOrDefault().MCM_MacroModelli.MCM_Name;
                    }
                    else
                        return "-";
                }
                catch
                {
                    return "-";
                }
            }
        }

        public string NumeroSerie
        {
            get => numeroDiSerie;
            set
            {
                if (numeroDiSerie != value)
                {
                    numeroDiSerie = value;
                    OnPropertyChanged(nameof(this.NumeroSerie));
                }
            }
        }

        public string NumeroSerieMS
        {
            get => numeroSerieMS;
            set
            {
                if (numeroSerieMS != value)
                {
                    numeroSerieMS = value;
                    OnPropertyChanged(nameof(this.NumeroSerieMS));
                }
            }
        }

        public string Immagine
        {
            get => immagine;
            set
            {
                if (immagine != value)
                {
                    immagine = value;
                    OnPropertyChanged(nameof(this.Immagine));
                }
            }
        }

        public string Metriquadri
        {
            get => metriQuadri;
            set
            {
                if (metriQuadri != value)
                {
                    metriQuadri = value;
                    OnPropertyChanged(nameof(this.Metriquadri));
                }
            }
        }

        public string Kilogrammi
        {
            get => kiloGrammi;
            set
            {
                if (kiloGrammi != value)
                {
                    kiloGrammi = value;
                    OnPropertyChanged(nameof(this.Kilogrammi));
                }
            }
        }

        public double? PercBattery
        {
            get => percBattery;
            set
            {
                if (percBattery != value)
                {
                    percBattery = value;
                    // The icon properties are derived from percBattery, so they are notified
                    // together with it.
                    OnPropertyChanged(nameof(this.PercBattery));
                    OnPropertyChanged(nameof(this.ImagineBattery));
                    OnPropertyChanged("ImagineBatteryVisible");
                }
            }
        }

        public string ImagineBattery
        {
            get
            {
                // Bands trace as: 20 gives red, 30 and 42 give orange, 42.5 gives green; a
                // negative value is red through the first test, and anything above 100 gives an
                // empty string.
                if (percBattery != null)
                {
                    if (percBattery <= 4)
                        return "red.png";
                    if (percBattery > 4 && percBattery <= 20)
                        return "red.png";
                    if (percBattery > 20 && percBattery <= 42)
                        return "orange.png";
                    if (percBattery > 42 && percBattery <= 100)
                        return "green.png";
                    return string.Empty;
                }
                return string.Empty;
            }
        }

        public string Cantiere
        {
            get => cantiere;
            set
            {
                if (cantiere != value)
                {
                    cantiere = value;
                    OnPropertyChanged(nameof(this.Cantiere));
                }
            }
        }

        public bool IsLoadingVisible
        {
            get => isLoadingVisible;
            set
            {
                if (isLoadingVisible != value)
                {
                    isLoadingVisible = value;
                    OnPropertyChanged(nameof(this.IsLoadingVisible));
                }
            }
        }

        public bool IsLoadingImageVisible
        {
            get => isLoadingImageVisible;
            set
            {
                if (isLoadingImageVisible != value)
                {
                    isLoadingImageVisible = value;
                    OnPropertyChanged(nameof(this.IsLoadingImageVisible));
                }
            }
        }

        public bool IsLoadingCO2Visible
        {
            get => isLoadingCO2Visible;
            set
            {
                if (isLoadingCO2Visible != value)
                {
                    isLoadingCO2Visible = value;
                    OnPropertyChanged(nameof(this.IsLoadingCO2Visible));
                }
            }
        }

        public bool IsLoadingBatteryStatusVisible
        {
            get => isLoadingBatteryStatusVisible;
            set
            {
                if (isLoadingBatteryStatusVisible != value)
                {
                    isLoadingBatteryStatusVisible = value;
                    OnPropertyChanged(nameof(this.IsLoadingBatteryStatusVisible));
                }
            }
        }

        public bool IsMQLabelIsVisible
        {
            get => isMQLabelIsVisible;
            set
            {
                if (isMQLabelIsVisible != value)
                {
                    isMQLabelIsVisible = value;
                    OnPropertyChanged(nameof(this.IsMQLabelIsVisible));
                }
            }
        }


        public int Stato
        {
            get => stato;
            set
            {
                if (stato != value)
                {
                    stato = value;
                    OnPropertyChanged(nameof(this.Stato));
                    OnPropertyChanged(nameof(this.ImmagineStato));
                }
            }
        }

        public string ImmagineStato
        {
            get
            {
                // Any stato not among these four cases, the initial -1 included, gives an empty
                // string, so no icon is shown.
                switch (stato)
                {
                    case (int)MachineStatus.WORKING:
                        return "wifiIcon_red.png";
                    case (int)MachineStatus.STARTING:
                        return "wifiIcon_orange.png";
                    case (int)MachineStatus.ALARM:
                        return "wifiIcon_blue.png";
                    case (int)MachineStatus.ONLINE:
                        return "wifiIcon_green.png";
                    default:
                        return "";

                }
            }
        }

        public System.Windows.Input.ICommand OpenSettingsCommand { get; protected set; }
        #endregion

        public FlottaMachinesViewModel(MCC_RGL_Machines machine, Models.MDL_Modelli modello)
        {
            model = modello;

            this.machine = machine;

            // Taken before ColorTesto is overwritten, so the loader keeps the inherited text color
            // while the text itself turns gray.
            ColorLoader = this.ColorTesto;

            ColorTesto = Color.FromHex("#787878");

            try
            {
                // A null model id leaves mdl_id null, so Modello and ModelloAlias show "-".
                mdl_id = machine.MCC_MDL_Id_Macchina;
            }
            catch
            {

            }

            // Set through the property setters so each raises PropertyChanged; Stato also
            // refreshes ImmagineStato.
            NumeroSerie = machine.MCC_Numero_Serie_ZENNELIX.ToString();
            NumeroSerieMS = machine.MCC_Numero_Serie_MS.ToString();
            NumeroSerieAlias = machine.NumeroSerieAlias;
            Immagine = string.Empty;
            Metriquadri = string.Empty;
            Stato = machine.Stato;

            // FirstOrDefault returns null when no site row matches MCC_CAN_Id; the site then
            // stays "-", as for a machine without a site.
            if (machine.MCC_CAN_Id != null)
            {
                machine.CAN_Cantiere = App.database.Table<CAN_Cantiere>().Where(X => X.CAN_ID == machine.MCC_CAN_Id).FirstOrDefault();
                Cantiere = machine.CAN_Cantiere?.CAN_Nome ?? "-";
            }

            // First throws when no user matches MCC_AUS_USR_Id; the exception is swallowed and
            // Cliente stays an empty string.
            try { Cliente = App.database.Table<AUS_Users>().Where(x => x.AUS_Id == machine.MCC_AUS_USR_Id).First().AUS_Company; }
            catch (Exception) { }

            // Both CanExecute methods return true, so the commands are always enabled.
            OpenPickCommand = new Command(ExecuteOpenPickCmd, CanExecuteOpenPickCmd);
            OpenSettingsCommand = new Command(ExecuteOpenSettingsCmd, CanExecuteOpenSettingsCmd);
        }

        /// <summary>
        /// Being async void it can't be awaited; Kilogrammi changes only once the recharge request
        /// finishes. Example: Co2Equivalente 12345.678 rounds to 12345.68, divided by 1000 gives
        /// 12.34568, shown as "12.3 Kg"; the other unit multiplies by
        /// Constants.EnumUnitaDiMisura.Libbre first. ToString uses the current culture's decimal
        /// separator.
        /// </summary>
        private async void setKg(double CoefficienteCO2, double RendimentoCB)
        {
            await setCo2Equivalente(CoefficienteCO2, RendimentoCB);

            var valueT = (System.Math.Round(Co2Equivalente, 2) / 1000);

            if (DataFile.Instance.settings.unitaDiMisura)
                Kilogrammi = $"{System.Math.Round(valueT, 1).ToString()} Kg";
            else
                Kilogrammi = $"{System.Math.Round(valueT * Constants.EnumUnitaDiMisura.Libbre, 1).ToString()} lb";
        }

        /// <summary>
        /// setKg awaits it, so Co2Equivalente holds the result of the recharge request before
        /// Kilogrammi is set; after a failed request it keeps its previous value, 0 at first.
        /// </summary>
        private async System.Threading.Tasks.Task setCo2Equivalente(double CoefficienteCO2, double RendimentoCB)
        {
            try
            {
                // NumeroSerieMS must hold an integer; the "-" placeholder or other non-numeric
                // text throws FormatException, which the empty catch absorbs.
                caricaBatterieView result = await API.Instance.GetBatteryRecharges(Convert.ToInt32(NumeroSerieMS));

                double Energia = 0;
                for (int i = 0; i < result.batteriaGrid.Count(); i++)
                {
                    // Each row's ampereOra is summed; the sum divided by 100, the row count and
                    // the total recharges are then passed with both coefficients to GenericCalc.
                    Energia += Convert.ToDouble(result.batteriaGrid[i].ampereOra);
                }
                this.Co2Equivalente = GenericCalc.getCO2Equivalente((Energia / 100), (result.batteriaGrid.Count()), result.ricaricheTotali, CoefficienteCO2, RendimentoCB);
            }
            catch
            {

            }
        }
        /// <summary>
        /// Fills what the fleet cell shows after construction: the model picture saved as a file,
        /// the washed surface in the unit of the settings and the battery health icon.
        /// </summary>
        public async System.Threading.Tasks.Task caricaDati()
        {
            try
            {
                // SaveImage's returned string becomes the bound image source; a missing image
                // record or invalid base64 throws, leaving Immagine as the empty string from the
                // constructor.
                Immagine = DependencyService.Get<Interface.IFileManager>().SaveImage("Modelli", model.MDL_Id + ".png", Convert.FromBase64String(model.MDI_ModelImage.MDI_Image));
            }
            catch { }
            IsLoadingImageVisible = false;

            double superficie;
            // NumberStyles.Any with the invariant culture accepts thousands separators, so
            // "1,234.56" reads as 1234.56 and shows "1234.6 m²", or is multiplied by SqFeet for
            // ft²; unparsable text leaves Metriquadri empty.
            if (double.TryParse(machine.superficieTotale, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out superficie))
                Metriquadri = DataFile.Instance.settings.unitaDiMisura ? System.Math.Round(superficie, 1) + " m²" : System.Math.Round(superficie * Constants.EnumUnitaDiMisura.SqFeet, 1) + " ft²";
            IsLoadingVisible = false;

            try
            {
                // The same integer conversion of NumeroSerieMS as in setCo2Equivalente; a failure
                // skips the battery status.
                caricaBatterieView result = await API.Instance.GetBatteryRecharges(Convert.ToInt32(NumeroSerieMS));
                // Summed Ah scaled by 100, as the battery card of the detail page passes it.
                double sommaAH = Convert.ToInt32(result.batteriaGrid.Sum(x => Convert.ToDouble(x.ampereOra))) / 100;
                // A null cycle count makes the lifted comparison false, as does a null capacity;
                // PercBattery then stays null and no battery icon is shown.
                if (MCC_Cicli_Stimati_Batteria > 0 && MCC_Battery_Capacity_C5 != null)
                    PercBattery = GenericCalc.getBatteryStatus(result.ricaricheTotali, result.ricaricheComplete, MCC_Cicli_Stimati_Batteria.Value, sommaAH, MCC_Battery_Capacity_C5.Value);
            }
            catch { }
            // Cleared even when the request failed, so the spinner never stays on.
            IsLoadingBatteryStatusVisible = false;
        }

         protected async void ExecuteOpenSettingsCmd(object obj)
        {
            try
            {
                // A null mdl_id makes .Value throw InvalidOperationException, which switches to a
                // lookup by macro-model name; an id with no matching model gives null without
                // reaching the fallback.
                model = DataFile.Instance.modelliBase64Lists.Where(x => x.MDL_Id == mdl_id.Value).FirstOrDefault();
            }
            catch
            {
                model = DataFile.Instance.modelliBase64Lists.Where(x => x.MCM_MacroModelli.MCM_Name == Modello).FirstOrDefault();
            }
            // The modal push is awaited, so "StopTimer" is sent only after the settings menu is
            // shown.
            await Xamarin.Forms.Application.Current.MainPage.Navigation.PushModalAsync(new MenuMainBravaTec(machine, model, "Flotta"));
            Xamarin.Forms.MessagingCenter.Send<object>(this, "StopTimer");
        }

        protected bool CanExecuteOpenSettingsCmd(object obj)
        {
            return true;
        }

        public ICommand OpenPickCommand { get; protected set; }
        private void ExecuteOpenPickCmd(object obj)
        {
            // Here "StopTimer" is sent before the map page is pushed, and the push is not awaited.
            Xamarin.Forms.MessagingCenter.Send<object>(this, "StopTimer");
            Application.Current.MainPage.Navigation.PushModalAsync(new DetailMapsPage(this.machine, this.model), true);
        }

        private bool CanExecuteOpenPickCmd(object obj)
        {
            return true;
        }
    }

    public class FlottaTechTemplateSelector : DataTemplateSelector
    {
        public DataTemplate ClientTemplate { get; set; }
        public DataTemplate CommandTemplate { get; set; }


        /// <summary>
        /// Position 0 gives CommandTemplate and 1 gives ClientTemplate; any other position also
        /// falls back to CommandTemplate.
        /// </summary>
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // The direct cast throws InvalidCastException if the list holds items of any other
            // type.
            FlottaViewModelTech.FlottaViewModelTechCell cell = (FlottaViewModelTech.FlottaViewModelTechCell) item;
            switch (cell.position)
            {
                case 0:
                    return this.CommandTemplate;
                case 1:
                    return this.ClientTemplate;
            }
            return this.CommandTemplate;
        }
    }
}
